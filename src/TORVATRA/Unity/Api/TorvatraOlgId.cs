using System.Runtime.InteropServices;

namespace TORVATRA.Unity.Api
{
	/// <summary>
	/// iOS プラットフォームの OLGIDのネイティブAPI呼び出し.
	/// </summary>
	public class TorvatraOlgId
	{
		/// <summary>
		/// iOS native connect <see cref="Torvatra.initOlgIdSDK">initOlgIdSDK</see>
		/// </summary>
		/// <param name="gameserverUrl">gameserverUrl</param>
		/// <param name="consumerKey">consumerKey</param>
		/// <param name="consumerSecret">consumerSecret</param>
		/// <param name="appId">appId</param>
		/// <param name="oauthSignaturePublicKey">oauthSignaturePublicKey</param>
		/// <param name="olgModeType">olgModeType</param>
		/// <param name="olgDomainType">olgDomainType</param>
		[DllImport ("__Internal")]
		private static extern void initOlgIdSDK(
			string gameserverUrl,
			string consumerKey,
			string consumerSecret,
			string appId,
			string oauthSignaturePublicKey,
			TORVATRAOlgIdModeType olgModeType,
			TORVATRAOlgIdDomainType olgDomainType
		);

		/// <summary>
		/// iOS native connect <see cref="Torvatra.getOlgId">getOlgId</see>
		/// </summary>
		/// <param name="objectName">objectName</param>
		[DllImport ("__Internal")]
		private static extern void getOlgId (
			string objectName,
			string methodName
		);

		/// <summary>
		/// Convenience overload that passes an empty string as the signature public key.
		/// </summary>
		public void callInitializeOlgId(TORVATRAOlgIdModeType olgModeType, TORVATRAOlgIdDomainType olgDomainType, string gameserverUrl, string consumerKey, string consumerSecret, string appId)
		{
			this.callInitializeOlgId(olgModeType, olgDomainType, gameserverUrl, consumerKey, consumerSecret, string.Empty, appId);
		}

		/// <summary>
		/// OLGID の初期化
		/// </summary>
		/// <param name="olgModeType">OLGID モード</param>
		/// <param name="olgDomainType">OLGID ドメインタイプ</param>
		/// <param name="gameserverUrl">OLGIDバリデーション用URL</param>
		/// <param name="consumerKey">クライアント キー</param>
		/// <param name="consumerSecret">クライアント シークレット</param>
		/// <param name="oauthSignaturePublicKey">署名署名用公開鍵</param>
		/// <param name="appId">ゲーム識別子</param>
		public void callInitializeOlgId(TORVATRAOlgIdModeType olgModeType, TORVATRAOlgIdDomainType olgDomainType, string gameserverUrl, string consumerKey, string consumerSecret, string oauthSignaturePublicKey, string appId)
		{
			// call native method.
			initOlgIdSDK(gameserverUrl, consumerKey, consumerSecret, appId, oauthSignaturePublicKey, olgModeType, olgDomainType);

			// Update GameConfig
			var config = Torvatra.Instance.Config;
			// Mirrors the native settings into the managed config so that managed calls such as
			// PostMakeRequest use the same credentials.
			config.AppId = appId;
			config.ConsumerKey = consumerKey;
			config.ConsumerSecret = consumerSecret;
			config.OAuthSignaturePublicKey = oauthSignaturePublicKey;
			config.ValidationCallbackUrl = gameserverUrl;
			// Only sandbox mode sets IsSandbox; any other mode counts as production.
			config.IsSandbox = olgModeType == TORVATRAOlgIdModeType.TORVATRAOlgIdModeTypeSandbox;
			// Assigned back because Config may be a value type, in which case edits to the local
			// copy would otherwise be lost.
			Torvatra.Instance.Config = config;
		}

		/// <summary>
		/// OLGIDの取得
		/// </summary>
		/// <param name="objectName">メソッド実行後に、TORVATRAObjectから受取るObject</param>
		/// \htmlonly 【注意】<B>*objectNameの指定に誤りがあると、端末がクラッシュすることがあります。</B> \endhtmlonly
		public void callGetOlgId(string objectName)
		{
			// The native side calls back ReceiveTaskEvent on the named object, so that object must
			// expose a method with this name.
			getOlgId(objectName, "ReceiveTaskEvent");
		}
	}
}
