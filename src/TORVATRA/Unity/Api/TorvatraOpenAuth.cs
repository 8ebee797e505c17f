using System;

namespace TORVATRA.Unity.Api
{
    /// <summary>
    /// Thin wrapper over the native login plugin. Every asynchronous call passes a receiver object
    /// name and the method "ReceiveTaskEvent", so results come back later as a message to that
    /// object on the Unity side.
    /// </summary>
    public class TorvatraOpenAuth
    {
        #region private externs

        /// <summary>
        /// Bound with "__Internal", so these symbols must be linked statically into the iOS player;
        /// calling them on other platforms fails at runtime.
        /// </summary>
        [System.Runtime.InteropServices.DllImport ("__Internal")]
        private static extern void initLoginSDK(string clientId, string clientSecret, string redirectUrl, TORVATRAOpenAuthURLType openAuthUrlType, TORVATRAOpenAuthDomainType openAuthDomainType);

        [System.Runtime.InteropServices.DllImport ("__Internal")]
        private static extern void getAccessToken(string objectName, string methodName);

        [System.Runtime.InteropServices.DllImport("__Internal")] 
        private static extern void clearCookie(string objectName, string methodName);

        [System.Runtime.InteropServices.DllImport("__Internal")]
        private static extern void getCookies(string objectName, string methodName);

        [System.Runtime.InteropServices.DllImport ("__Internal")]
        private static extern void startAuthWithAuthorizationViewType(TORVATRAOpenAuthAuthorizationViewType viewType , string objectName , string receiveMethodName);

        [System.Runtime.InteropServices.DllImport ("__Internal")]
        private static extern void getRefreshToken(string objectName , string methodName);

        [System.Runtime.InteropServices.DllImport ("__Internal")]
        private static extern void getSessionId(string objectName , string methodName);

		[System.Runtime.InteropServices.DllImport ("__Internal")]
		private static extern void startMemberPage(string objectName , string methodName);

        [System.Runtime.InteropServices.DllImport ("__Internal")]
		private static extern void registerMember(string objectName , string methodName);

		[System.Runtime.InteropServices.DllImport ("__Internal")]
		private static extern void logout(string objectName , string methodName);

        #endregion

		/// <summary>
		/// Holds no state; all state lives in the native plugin and in the Torvatra configuration.
		/// </summary>
		public TorvatraOpenAuth()
		{
		}

        /// <summary>
        /// DMMの認証APIの初期化用メソッド
        /// </summary>
        /// <param name='clientId'>
        /// Client identifier.
        /// </param>
        /// <param name='clientSecret'>
        /// Client secret.
        /// </param>
        /// <param name='redirectUrl'>
        /// Redirect URL.
        /// </param>
        public void callInitializeOpenAuth(string clientId, string clientSecret, string redirectUrl , TORVATRAOpenAuthURLType openAuthUrlType , TORVATRAOpenAuthDomainType openAuthDomainType) {

            // Initializes the native plugin first, then mirrors the same credentials into the
            // managed configuration so both sides use one client identity.
            initLoginSDK(clientId, clientSecret, redirectUrl, openAuthUrlType, openAuthDomainType);
            
            // Reading Torvatra.Instance throws InvalidOperationException if Torvatra has not run
            // Awake yet, so this must be called after initialization.
            var config = Torvatra.Instance.Config;
            config.ClientId = clientId;
            config.ClientSecret = clientSecret;
            config.RedirectUrl = redirectUrl;
            
            // An URL type outside these three cases leaves the configured environment unchanged.
            switch (openAuthUrlType) {
            case TORVATRAOpenAuthURLType.TORVATRAOpenAuthURLTypeDevelop:
                config.Environment = TORVATRA.Unity.OlgId.Environment.Develop;
                break;
            case TORVATRAOpenAuthURLType.TORVATRAOpenAuthURLTypeProduction:
                config.Environment = TORVATRA.Unity.OlgId.Environment.Production;
                break;
            case TORVATRAOpenAuthURLType.TORVATRAOpenAuthURLTypeStaging:
                config.Environment = TORVATRA.Unity.OlgId.Environment.Staging;
                break;
            }
            // Assigning back through the setter is required: the setter initializes the client
            // only once every required field is non-null, so a partial configuration does not
            // initialize it.
            Torvatra.Instance.Config = config;
		}

        /// <summary>
        /// DMMゲストプラットフォームのログアウトメソッド
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
		public void callLogout(string objectName) {            
			// The result arrives through ReceiveTaskEvent on the named object, not as a return
			// value.
			logout(objectName , "ReceiveTaskEvent");
		}
        
        /// <summary>
        /// AccessTokenの取得メソッド
        /// 
        /// 非同期で行われる、結果はイベントで遅延コールされる
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
        public void callGetAccessToken(string objectName) {
            getAccessToken(objectName , "ReceiveTaskEvent");
        }

        /// <summary>
        /// SSOキー共有用Cookieの削除メソッド
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
		public void callClearCookie(string objectName) {
			clearCookie(objectName , "ReceiveTaskEvent");
		}

        /// <summary>
        /// Cookie情報の取得メソッド
        /// 
        /// 非同期で行われる、結果はイベントで遅延コールされる
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
		public void callGetCookies(string objectName) {
			getCookies(objectName , "ReceiveTaskEvent");
		}

        /// <summary>
        /// 認可画面への遷移・AccessTokenの取得・プロファイル情報の取得
        /// 
        /// 非同期で行われる、結果はイベントで遅延コールされる
        /// </summary>
        /// <param name='viewType'>
        /// Authorization view type.
        /// </param>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
        public void callStartAuthWithAuthorizationViewType(TORVATRAOpenAuthAuthorizationViewType viewType,string objectName) {
            // The receiver must be an object with a Torvatra component, since only that class
            // defines ReceiveTaskEvent.
            startAuthWithAuthorizationViewType(viewType,objectName , "ReceiveTaskEvent");
        }

        /// <summary>
        /// DMMディベロッパーセンター リフレッシュトークンの取得メソッド
        /// 
        /// 非同期で行われる、結果はイベントで遅延コールされる
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
        public void callGetRefreshToken(string objectName) {
            getRefreshToken(objectName,"ReceiveTaskEvent");
        }

        /// <summary>
        /// DMMディベロッパーセンター セッション情報の取得メソッド
        /// 
        /// 非同期で行われる、結果はイベントで遅延コールされる
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
        public void callGetSessionId(string objectName) {
            getSessionId(objectName,"ReceiveTaskEvent");
        }

		/// <summary>
        /// DMMディベロッパーセンター  ユーザ情報設定画面への遷移メソッド
        /// 
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
        public void callStartMemberPage(string objectName) {
			startMemberPage(objectName,"ReceiveTaskEvent");
		}

        /// <summary>
        /// DMMディベロッパーセンター  ユーザー会員登録画面への遷移メソッド
        /// 
        /// 非同期で行われる、結果はイベントで遅延コールされる
        /// </summary>
        /// <param name='objectName'>
        /// Receiver object name.
        /// </param>
        public void callRegisterMember(string objectName) {
            registerMember(objectName,"ReceiveTaskEvent");
        }
	}
}
