/*
 * Defines the TORVATRA ISDK settings as an abstract ScriptableObject in which every value is an
 * abstract read-only property. A production subclass and a testing subclass return fixed
 * constants. General.TORVATRA_ISDK_SETTING holds a reference of this base type, so the subclass
 * asset assigned there chooses the profile. Because the values are getters rather than fields,
 * Unity serializes none of them, and an asset of either subclass always yields the values written
 * in code. The profiles differ only in game server URL, consumer key and secret, app ID and OLG ID
 * mode.
 */
using UnityEngine;
using TORVATRA.Unity.Api;

namespace Brirezo.Configs
{
    /// <summary>
    /// ISDK設定.
    /// </summary>
    public abstract class TorvatraIsdk : ScriptableObject
    {
        /// <summary>
        /// ISDKからもらえるクライアントID.
        /// </summary>
        public abstract string clientId { get; }
        /// <summary>
        /// ISDKからもらえるクライアントシークレット.
        /// </summary>
        public abstract string clientSecret { get; }
        /// <summary>
        /// ISDKからもらえるリダイレクトURL.
        /// </summary>
        public abstract string redirectUrl { get; }
        /// <summary>
        /// ゲームサーバURL.
        /// </summary>
        public abstract string gameserverUrl { get; }
        /// <summary>
        /// ISDKからもらえるクライアントID.
        /// </summary>
        public abstract string googlePlayClientId { get; }
        /// <summary>
        /// ISDKからもらえるクライアントシークレット.
        /// </summary>
        public abstract string googlePlayClientSecret { get; }
        /// <summary>
        /// ISDKからもらえるリダイレクトURL.
        /// </summary>
        public abstract string googlePlayRedirectUrl { get; }
        /// <summary>
        /// newAPI用
        /// ISDKからもらえる コンシューマキー.
        /// </summary>
        public abstract string consumerKey { get; }
        /// <summary>
        /// newAPI用
        /// </summary>
        /// <value>The consumer secret.</value>
		public abstract string consumerSecret { get; }
        /// <summary>
        /// newAPI用
        /// ISDKからもらえる 社内基盤のアプリケーションID.
        /// </summary>
        public abstract string appId { get; }
        /// <summary>
        /// 認証サーバーに接続用のURL 
        /// 接続する認証サーバーの環境を完全一致でなければならない.
        /// </summary>
        public abstract TORVATRAOpenAuthURLType openAuthUrlType { get; }
        /// <summary>
        /// 認証が必須 
        /// 認証サーバー以下のドメインのみデータアクセスを許可.
        /// </summary>
        public abstract TORVATRAOpenAuthDomainType openAuthDomainType { get; }
        /// <summary>
        /// サーバーアプリケーションの基盤のバージョンと一致する.
        /// </summary>
        public abstract TORVATRAOlgIdModeType olgIdModeType { get; }
        /// <summary>
        /// サーバーアプリケーションのアクセス先のドメイン.
        /// </summary>
        public abstract TORVATRAOlgIdDomainType olgIdDomainType { get; }
    }

    /// <summary>
    /// 本番用のISDK設定.
    /// </summary>
    public class TorvatraIsdkProduction : TorvatraIsdk
    {
        /// <summary>
        /// Client ID, secret and redirect are identical in the testing profile.
        /// </summary>
        public override string   clientId             { get { return "YOUR_CLIENT_ID"; } }
        public override string   clientSecret         { get { return "YOUR_CLIENT_SECRET"; } }
        /// <summary>
        /// A bare scheme; googlePlayRedirectUrl below adds "://auth/" to the same scheme.
        /// </summary>
        public override string   redirectUrl          { get { return "dmmbrirezo"; } }
        /// <summary>
        /// The testing profile points to a different host.
        /// </summary>
        public override string   gameserverUrl        { get { return "https://login.game.example/sign.php"; } }
        public override string   googlePlayClientId   { get { return "YOUR_GOOGLEPLAY_CLIENT_ID"; } }
        public override string googlePlayClientSecret { get { return "YOUR_GOOGLEPLAY_CLIENT_SECRET"; } }
        public override string googlePlayRedirectUrl  { get { return "dmmbrirezo://auth/"; } }
        /// <summary>
        /// Consumer key, secret and app ID switch between profiles, together with the game server
        /// URL and OLG ID mode.
        /// </summary>
        public override string   consumerKey          { get { return "YOUR_CONSUMER_KEY"; } }
        public override string    consumerSecret      {get { return "YOUR_CONSUMER_SECRET"; } }
        public override string   appId                { get { return "YOUR_APP_ID"; } }
        /// <summary>
        /// Both profiles use the production auth URL type and the general domain types, so
        /// olgIdModeType is the only enum setting that differs.
        /// </summary>
        public override TORVATRAOpenAuthURLType openAuthUrlType { get { return TORVATRAOpenAuthURLType.TORVATRAOpenAuthURLTypeProduction; } }
        public override TORVATRAOpenAuthDomainType openAuthDomainType { get { return TORVATRAOpenAuthDomainType.TORVATRAOpenAuthDomainTypeGeneral; } }
        /// <summary>
        /// Service mode here; the testing profile uses Sandbox.
        /// </summary>
        public override TORVATRAOlgIdModeType olgIdModeType { get { return TORVATRAOlgIdModeType.TORVATRAOlgIdModeTypeService; } }
        public override TORVATRAOlgIdDomainType olgIdDomainType { get { return TORVATRAOlgIdDomainType.TORVATRAOlgIdDomainTypeGeneral; } }
    }

    /// <summary>
    /// テスト用のISDK設定.
    /// </summary>
    public class TorvatraIsdkTesting : TorvatraIsdk {
        /// <summary>
        /// Mirrors the production profile member by member; a new abstract member has to be
        /// overridden in both subclasses or they fail to compile.
        /// </summary>
        public override string   clientId             { get { return "YOUR_CLIENT_ID"; } }
        public override string   clientSecret         { get { return "YOUR_CLIENT_SECRET"; } }
        public override string   redirectUrl          { get { return "dmmbrirezo"; } }
        /// <summary>
        /// Differs from the production URL; the other strings up to googlePlayRedirectUrl match
        /// production.
        /// </summary>
        public override string   gameserverUrl        { get { return "https://sbx-browsergame.torvatra.com/stb/receive.php"; } }
        public override string googlePlayClientId   { get { return "YOUR_GOOGLEPLAY_CLIENT_ID"; } }
        public override string googlePlayClientSecret { get { return "YOUR_GOOGLEPLAY_CLIENT_SECRET"; } }
        public override string googlePlayRedirectUrl  { get { return "dmmbrirezo://auth/"; } }
        /// <summary>
        /// Testing consumer credentials and app ID replace the production values.
        /// </summary>
        public override string   consumerKey          { get { return "YOUR_TESTING_CONSUMER_KEY"; } }
        public override string  consumerSecret        {get { return "YOUR_TESTING_CONSUMER_SECRET"; } }
        public override string   appId                { get { return "YOUR_TESTING_APP_ID"; } }
        /// <summary>
        /// Same auth URL type as the production profile.
        /// </summary>
        public override TORVATRAOpenAuthURLType openAuthUrlType { get { return TORVATRAOpenAuthURLType.TORVATRAOpenAuthURLTypeProduction; } }
        public override TORVATRAOpenAuthDomainType openAuthDomainType { get { return TORVATRAOpenAuthDomainType.TORVATRAOpenAuthDomainTypeGeneral; } }
        /// <summary>
        /// The only enum value that differs from production: Sandbox instead of Service.
        /// </summary>
        public override TORVATRAOlgIdModeType olgIdModeType { get { return TORVATRAOlgIdModeType.TORVATRAOlgIdModeTypeSandbox; } }
        public override TORVATRAOlgIdDomainType olgIdDomainType { get { return TORVATRAOlgIdDomainType.TORVATRAOlgIdDomainTypeGeneral; } }
    }
}
