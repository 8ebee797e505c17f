/*
 * Demonstrates the iOS flow. Once Torvatra.Initialized fires, it sets up the native OpenAuth and
 * OLG ID layers and registers a task-event listener. The public button handlers call native
 * operations, passing this GameObject's name as the object that receives the result. Results come
 * back as TaskEventArgs, which OnReceiveTaskEventListener routes by MethodType to per-operation
 * handlers. These parse JSON results with LitJson and show them in a native dialog. The POST
 * button instead goes through OlgId.Client and writes only to the Unity console.
 */
using TORVATRA.Unity.Api;
using TORVATRA.Unity.Model;
using System;
using System.Collections.Generic;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace TORVATRA.Unity.Sample 
{
	public class IosSample : MonoBehaviour
	{
	    void Awake()
	    {

	        // Setup is deferred to the Initialized event, so none of these calls run if it never
	        // fires; attaching in Awake registers the handler at the earliest callback this
	        // component gets.
	        Torvatra.Initialized += (o, e) =>
	        {
	            // OpenAuth初期化(contentsId, contentsToken, redirectURL , TORVATRAOpenAuthURLType, TORVATRAOpenAuthDomainType)
	            var contentsId = String.Empty;
	            // contentsId and contentsToken are passed as empty strings.
	            var contentsToken = String.Empty;
	            var redirectUrl = "login://now/openwith";
	            var urlType = TORVATRAOpenAuthURLType.TORVATRAOpenAuthURLTypeProduction;
	            var domainType = TORVATRAOpenAuthDomainType.TORVATRAOpenAuthDomainTypeGeneral;
	            Torvatra.OpenAuth.callInitializeOpenAuth(contentsId, contentsToken, redirectUrl, urlType, domainType);

	            // OLDID
	            var domainName = "https://sandbox-game.example/stb/receive.php";
	            var consumerKey = "YOUR_CONSUMER_KEY";
	            var consumerSecret = "YOUR_CONSUMER_SECRET";
	            var gameAppId = "YOUR_APP_ID";
				// The cast gives var a string type for null; calling the seven-argument overload
				// passes null through to the native call and Config.OAuthSignaturePublicKey,
				// whereas the six-argument overload would pass string.Empty.
				var oAuthSignaturePublicKey = (string) null;
	            // Sandbox mode also makes callInitializeOlgId set Config.IsSandbox to true.
	            var olgModeType = TORVATRAOlgIdModeType.TORVATRAOlgIdModeTypeSandbox;
	            var olgDomainType = TORVATRAOlgIdDomainType.TORVATRAOlgIdDomainTypeAdult;
	            // callInitializeOlgId reorders these arguments for initOlgIdSDK; domainName
	            // becomes the gameserverUrl argument and is stored as
	            // Config.ValidationCallbackUrl.
	            Torvatra.OlgId.callInitializeOlgId(olgModeType, olgDomainType, domainName, consumerKey, consumerSecret, oAuthSignaturePublicKey, gameAppId);

	            // Cookie,Token,Session受信設定
	            Torvatra.RegisterTaskEventListener(OnReceiveTaskEventListener);   // (i)受信設定
	        };
	    }

	    void Start() {
	    }

	    void Update() {
	    }

	    /// <summary>
	    /// AccessToken and RefreshToken share TokenProc; ClearCookie, MemberPage and Logout are
	    /// received but not handled, and any unlisted MethodType falls through the switch.
	    /// </summary>
	    void OnReceiveTaskEventListener(object sender, TaskEventArgs eventArgs)
	    {
	        switch (eventArgs.MethodType)
	        {
	            case TaskEventMethodType.AccessToken:
	                TokenProc(eventArgs);
	                break;
	            case TaskEventMethodType.ClearCookie:
	                break;
	            case TaskEventMethodType.CheckCookie:
	                CookieProc(eventArgs);
	                break;
	            case TaskEventMethodType.Login:
	                LoginProc(eventArgs);
	                break;
	            case TaskEventMethodType.RefreshToken:
	                TokenProc(eventArgs);
	                break;
	            case TaskEventMethodType.SessionId:
	                SessionProc(eventArgs);
	                break;
	            case TaskEventMethodType.MemberPage:
	                break;
	            case TaskEventMethodType.Register:
	                RegisterProc(eventArgs);
	                break;
	            case TaskEventMethodType.Logout:
	                break;
	            case TaskEventMethodType.OlgId:
	                OlgIdProc(eventArgs);
	                break;
	        }
	    }

	    /// <summary>
	    /// On Success the result is expected to be a JSON string that maps onto AccessToken; Cancel
	    /// shows a dialog, while Failure and Progress do nothing.
	    /// </summary>
	    void LoginProc(TaskEventArgs eventArgs) {
	        switch (eventArgs.EventType)
	        {
	            case TaskEventType.Success:
	                if (eventArgs.Result is string)
	                {
	                    string strResult = (String)eventArgs.Result;
	                    if (strResult != null)
	                    {
	                        AccessToken accessToken = JsonMapper.ToObject<AccessToken>(strResult);
	                        Torvatra.callShowDialog("確認ダイアログ", "accessToken : " + accessToken.accessToken);
	                    }
	                }
	                break;
	            case TaskEventType.Failure:
	                break;
	            case TaskEventType.Progress:
	                break;
	            case TaskEventType.Cancel:
	                Torvatra.callShowDialog("確認ダイアログ", "キャンセル");
	                break;
	        }
	    }

	    /// <summary>
	    /// Same parsing as LoginProc, but a cancel here shows no dialog.
	    /// </summary>
	    void TokenProc(TaskEventArgs eventArgs) {
	        switch (eventArgs.EventType)
	        {
	            case TaskEventType.Success:
	                if (eventArgs.Result is string)
	                {
	                    string strResult = (String)eventArgs.Result;
	                    if (strResult != null)
	                    {
	                        AccessToken accessToken = JsonMapper.ToObject<AccessToken>(strResult);
	                        Torvatra.callShowDialog("確認ダイアログ", "accessToken : " + accessToken.accessToken);
	                    }
	                }
	                break;
	            case TaskEventType.Failure:
	                break;
	            case TaskEventType.Progress:
	                break;
	            case TaskEventType.Cancel:
	                break;
	        }
	    }

	    /// <summary>
	    /// Only Success is handled, and only when Result is an Array; any other result type logs
	    /// nothing.
	    /// </summary>
	    void CookieProc(TaskEventArgs eventArgs) {
	        
	        switch (eventArgs.EventType)
	        {
	            case TaskEventType.Success:
	                {
	                    if (eventArgs.Result is Array)
	                    {
	                        Array array = (Array)eventArgs.Result;
	                        Debug.Log(array);
	                    }
	                    break;
	                }
	        }
	    }

	    /// <summary>
	    /// The JSON result maps onto SessionInfo, and the dialog shows its uniqueId and secureId.
	    /// </summary>
	    void SessionProc(TaskEventArgs eventArgs) {
	        switch (eventArgs.EventType)
	        {
	            case TaskEventType.Success:
	                if (eventArgs.Result is string)
	                {
	                    string strResult = (String)eventArgs.Result;
	                    if (strResult != null)
	                    {
	                        SessionInfo sessionInfo = JsonMapper.ToObject<SessionInfo>(strResult);
	                        Torvatra.callShowDialog("確認ダイアログ", "uniqueId : " + sessionInfo.uniqueId + ", secureId :" + sessionInfo.secureId);
	                    }
	                }
	                break;
	            case TaskEventType.Failure:
	                break;
	            case TaskEventType.Progress:
	                break;
	            case TaskEventType.Cancel:
	                break;
	        }
	    }

	    /// <summary>
	    /// On Success, Result is unboxed directly to int, which throws InvalidCastException if it
	    /// holds anything other than a boxed int; each listed code, like any other value, currently
	    /// takes no action.
	    /// </summary>
	    void RegisterProc(TaskEventArgs eventArgs) {
	  
	        if (eventArgs.EventType == TaskEventType.Success)
	        {
	            int resultNo = (int) eventArgs.Result;
	            switch (resultNo)
	            {
	                case 261:
	                    break;
	                case 262:
	                    break;
	                case 263:
	                    break;
	            }
	        }
		}

		/// <summary>
		/// A successful OLG ID result string is shown unchanged in the dialog; Cancel shows a
		/// dialog, while Failure and Progress do nothing.
		/// </summary>
		void OlgIdProc(TaskEventArgs eventArgs) {
	  
			switch (eventArgs.EventType)
			{
				case TaskEventType.Success:
					if (eventArgs.Result is string)
					{
						string strResult = (String)eventArgs.Result;
                        Torvatra.callShowDialog("確認ダイアログ", strResult);
					}
					break;
				case TaskEventType.Failure:
					break;
				case TaskEventType.Progress:
					break;
				case TaskEventType.Cancel:
					Torvatra.callShowDialog("確認ダイアログ", "キャンセル");
					break;
			}
		}

	    /// <summary>
	    /// Each public OnClick handler can be bound to a UI button and hands this GameObject's name
	    /// to the SDK as the result receiver.
	    /// </summary>
	    public void OnClickCallAccessToken() {
	        Torvatra.OpenAuth.callGetAccessToken(gameObject.name);
	    }

	    public void OnClickCallClearCookie() {
	        Torvatra.OpenAuth.callClearCookie(gameObject.name);
	    }

	    public void OnClickCallCheckCookie() {
	        Torvatra.OpenAuth.callGetCookies(gameObject.name);
	    }

	    public void OnClickCallLoginDialog() {
	        Torvatra.OpenAuth.callStartAuthWithAuthorizationViewType(TORVATRAOpenAuthAuthorizationViewType.TORVATRAOpenAuthAuthorizationViewTypeDialog, gameObject.name);
	    }

	    public void OnClickCallLoginFullScreen() {
	        Torvatra.OpenAuth.callStartAuthWithAuthorizationViewType(TORVATRAOpenAuthAuthorizationViewType.TORVATRAOpenAuthAuthorizationViewTypeFullScreen, gameObject.name);
	    }

	    public void OnClickCallRefreshToken() {
	        Torvatra.OpenAuth.callGetRefreshToken(gameObject.name);
	    }

	    public void OnClickCallSessionId() {
	        Torvatra.OpenAuth.callGetSessionId(gameObject.name);
	    }

	    public void OnClickCallMemberPage() {
	        Torvatra.OpenAuth.callStartMemberPage(gameObject.name);
	    }

	    public void OnClickCallRegister() {
	        Torvatra.OpenAuth.callRegisterMember(gameObject.name);
	    }

	    public void OnClickCallLogout() {
	        Torvatra.OpenAuth.callLogout(gameObject.name);
	    }

		/// <summary>
		/// callGetOlgId sends the name together with the fixed method name "ReceiveTaskEvent"; the
		/// resulting OlgId task event is routed to OlgIdProc.
		/// </summary>
		public void OnClickCallOlgId() {
			Torvatra.OlgId.callGetOlgId(gameObject.name);
		}

		/// <summary>
		/// This call goes through OlgId.Client rather than Torvatra, shows no loading view and
		/// writes to the Unity console.
		/// </summary>
		public void OnClickCallPostMakeRequest() {
			Debug.Log("MakeRequest 開始");
			var url = "http://payment.example/sg/sbx-app/payment_callback.php?name=common1";
			var parameters = new Dictionary<string, string>()
			{
				{ "key1", "value1" },
				{ "key2", "バリュー2" },
			};
			// The OlgIdException handler comes before the general one; after either handles an
			// error, the stream ends and the success callback is skipped.
			OlgId.Client.PostMakeRequest(url, parameters)
			.CatchIgnore((OlgId.OlgIdException error) =>
			{
				Debug.LogError("MakeRequest 失敗");
				Debug.LogErrorFormat("Cancelled: {0}", error.Cancelled);
				Debug.LogErrorFormat("Error Code: {0}", error.ErrorCode);
				Debug.LogErrorFormat("Error Message: {0}", error.Message);
				Debug.LogException(error);
				Debug.Log("\n");
			})
			.CatchIgnore((Exception error) =>
			{
				Debug.LogError("MakeRequest 失敗");
				Debug.LogErrorFormat("Error Message: {0}", error.Message);
				Debug.LogException(error);
				Debug.Log("\n");
			})
			.Subscribe(result =>
			{
				Debug.Log("MakeRequest 正常終了");
				Debug.Log("StatusCode: " + result.StatusCode);
				Debug.Log("Body:\n" + result.Body);
				Debug.Log("Headers:");
				foreach (var kvp in result.Headers)
				{
					Debug.LogFormat("\t{0}: {1}", kvp.Key, kvp.Value);
				}
				Debug.Log("\n");
			});
		}
	}
}
