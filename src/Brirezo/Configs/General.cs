/*
 * Stores client-wide settings as a Unity ScriptableObject: server URIs and request paths, bundle
 * IDs, SDK settings, version strings and debug switches, plus derived platform properties. Unity
 * serializes the public mutable fields, so values saved in an asset override the initializers
 * here. Readonly fields are not serialized and always keep their code values. Several getters
 * branch on the fixed SERVICE_PLATFORM getter, so changing that one getter changes the version,
 * path and flag results together.
 */
using TORVATRA.Unity.Api;
using Brirezo.Core;
using Brirezo.Types;
using UnityEngine;

namespace Brirezo.Configs
{
    /// <summary>
    /// As a ScriptableObject it is made as an asset or through ScriptableObject.CreateInstance
    /// rather than with new.
    /// </summary>
    public class General : ScriptableObject
    {
        //! TORVATRA-ISDKの認証情報.
        public string ENVIROMENT_KEY = string.Empty;
        //! 初期化用システムパース URI.
        public string INITIALIZE_URI = string.Empty;
        //! ログイン用システムパース URI.
        public string LOGIN_URI = string.Empty;
        //! アプリ用システムパース URI.
        public string APP_URI = string.Empty;
        //! 外部データ提供システムパース URI.
        public string EXTERNAL_ASSET_URI = string.Empty;
        //! 決済システムパース URI.
        public string PAYMENT_URI = string.Empty;
        //! Android でのバンドルID.
        public string ANDROID_BUNDLE_IDENTIFIER = "com.example.labo.brirezo";
        //! iPhone でのバンドルID.
        public string IOS_BUNDLE_IDENTIFIER = "com.example.games.brirezo";
        //! GooglePlay でのバンドルID.
        public string GOOGLEPLAY_BUNDLE_IDENTIFIER = "com.example.games.brirezo";
        //! AndroidがDMMとのリンクを許可
        public bool TORVATRA_LINKABLE = true;
        //! 認証情報のパス.
        public readonly string AUTHENTICATION_DATA_PATH = @"/keys";
        //! TORVATRA_ASDKの認証情報.
        public TextAsset TORVATRA_ASDK_XML = null;
        //! TORVATRA_ISDKの認証情報.
        public TorvatraIsdk TORVATRA_ISDK_SETTING = null;
        //! 認証情報の暗号化パスワード.
        public readonly string ENCRYPT_PASSWORD = "YOUR_ENCRYPT_PASSWORD";
        //! 内部アセットのURI.
        public readonly string INTERNAL_ASSET_URI = (Application.streamingAssetsPath.Contains("://") == false ? "file://" : string.Empty) + Application.streamingAssetsPath;
        //! バージョンを取得するパス.
        public readonly string GET_VERSION_PATH = @"/world/get_version_sp";
        //! メンテナンスリクエストのパス.
        public readonly string MAINTENANCE_PATH = @"/world/maintenance_sp";
        //! ゲストユーザーをデバイスに紐付けするパス.
        public readonly string GUEST_ACCOUNT_CREATE_PATH = @"/guestaccount/create";
        //! ゲストユーザーを引き継ぎを行うパス.
        public readonly string GUEST_ACCOUNT_LOGIN_PATH = @"/guestaccount/login";
        //! DMMのセーブデータを取得するパス.
        public readonly string GET_TORVATRA_SAVEDATA_PATH = @"/world/get_savedata";
        //! DMMのセーブデータを設定するパス.
        public readonly string SET_TORVATRA_SAVEDATA_PATH = @"/world/set_savedata";
        //! ゲストのデータをDMMにアカウント連携する.
        public readonly string SET_GUEST_LINKAGE_PATH = @"/world/set_guest_linkage";
        //! ゲストのセーブデータを取得するパス.
        public readonly string GET_GUEST_SAVEDATA_PATH = @"/guestaccount/get_savedata";
        //! ゲストのセーブデータを設定するパス.
        public readonly string SET_GUEST_SAVEDATA_PATH = @"/guestaccount/set_savedata";
        //! ワールドリスト取得パス.
        public readonly string WORLD_LIST_PATH = @"/world/get_world_sp";
        //! ワールド選択パス.
        public readonly string WORLD_SELECT_PATH = @"/world/select_sp";
        //! ログイン用システムを使用する際のパス.
        public readonly string LOGIN_PATH = @"/login/";
        //! 上映会申込パス.
        public readonly string INSPECTION_REGISTER_PATH = @"/inspection/register";
        //！ デバッグ環境のログインパス.
        public readonly string DEBUG_LOGIN_PATH = @"/login/debug_login/";
        //! 支払い用URL.
        public readonly string PAYMENT_CALLBACK_PATH = @"/payment/";
        /// <summary>
        /// Per-store variants of PAYMENT_CALLBACK_PATH; nothing in this class chooses between them.
        /// </summary>
        public readonly string PAYMENT_CALLBACK_IOS_PATH = @"/paymentiosproxy/";
        public readonly string PAYMENT_CALLBACK_GOOGLE_PATH = @"/paymentgoogleplayproxy/";

        //! APIのパス.
        public readonly string API_PATH = @"/json/raw";
        //! ブラウザ上でWebView開く場合のパス.
        public readonly string WEBVIEW_PATH = string.Empty;
        //! ゲスト.
        public readonly string INQUIRY_PATH = @"/guestaccount/inquiry/";

        //! ターゲットのフレームレート.
        public readonly int TARGET_FRAME_RATE = 60;
        //! インデックスファイルをダウンロードする間隔.
        public readonly int INDEX_DOWNLOAD_INTERVAL = 60;


        /// <summary>
        /// CLIENT_VERSION returns one of the three version strings; the version codes beside them
        /// are not read anywhere in this class.
        /// </summary>
        public readonly string ANDROID_CLIENT_VERSION = "3.1.0";
        public readonly int ANDROID_CLIENT_VERSION_CODE = 110;
        public readonly string IOS_CLIENT_VERSION = "3.1.0";
        /// <summary>
        /// Unlike the two numeric codes, this code is a string.
        /// </summary>
        public readonly string IOS_CLIENT_VERSION_CODE = "04c2c0ff2f1a78bb025f7934d48a1f1f";
        public readonly string GOOGLEPLAY_CLIENT_VERSION = "3.1.0";
        public readonly int GOOGLEPLAY_CLIENT_VERSION_CODE = 1102;
        //! Metaps iOSのアプリケーションID.
        public string METAPS_IOS_APPLICATION_ID = "YOUR_METAPS_IOS_APPLICATION_ID";
        //! Metaps Androidのアプリケーションid.
        public string METAPS_GOOGLE_APPLICATION_ID = string.Empty;

        /// <summary>
        /// Public and serialized, so an asset can change the true default.
        /// </summary>
        public bool isHttps = true;

        //! 出力のインクルード.
        public bool INCLUDE_EVENT_VIEWS; //! イベントビューを含めるか.
        /// <summary>
        /// Public fields an asset may switch on; INCLUDE_EVENT_VIEWS above and ENABLE_METAPS below
        /// have no initializer and start false.
        /// </summary>
        public bool INCLUDE_DEVELOPMENT_VIEWS = false; //! デバロッパービューを含めるか.
        public bool IS_DEVELOPMENT = false; //! 開発モードか.
        public bool IS_DEBUG_LOGIN = false; //！ デバッグモードでログインするかどうか.
        public bool FORCE_STREAMING_ASSETS = false; //! StreamingAssetsを強制使用するか.
        public bool FORCE_ASSET_BUNDLES = false; //! AssetBundleを強制使用するか.
        public bool OUTPUT_NETWORK_RESPONSE = false; //! ネットワークの結果を出力するか.

        //! Metapsを使用するか.
        public bool ENABLE_METAPS;
        //Adjust IOSのサンドボックスフラグ
        public bool ADJUST_IOS_IS_SANDBOX = false;

        //! App Storeへの誘導先URL.
        public string APPSTORE_URI = "https://itunes.apple.com/us/app/brirezogaruzu/id1039795290?l=ja&ls=1&mt=8";

        //! クライアントのバージョン.
        public string CLIENT_VERSION
        {
            // Any platform other than APPSTORE or GOOGLEPLAY, including TORVATRA, falls back to the
            // Android version.
            get
            {
                switch (SERVICE_PLATFORM)
                {
                    case ServicePlatform.APPSTORE:
                        return IOS_CLIENT_VERSION;
                    case ServicePlatform.GOOGLEPLAY:
                        // Under the fixed platform this is the branch taken, returning "3.1.0".
                        return GOOGLEPLAY_CLIENT_VERSION;
                    default:
                        return ANDROID_CLIENT_VERSION;
                }
            }
        }
        //! TORVATRA-SDKの種類.
        public TorvatraSdkTypes TORVATRA_SDK_TYPE
        {
            get
            {
                // A constant, not tied to SERVICE_PLATFORM.
                return TorvatraSdkTypes.OLGID;
            }
        }

        /// <summary>
        /// The default branch covers every remaining platform, so TORVATRA builds also get "android".
        /// </summary>
        public string SERVICE_PLATFORM_PATH
        {
            // Yields the lowercase platform path segment; note that APPSTORE maps to "iphone", not
            // "appstore".
            get
            {
                switch (SERVICE_PLATFORM)
                {
                    case ServicePlatform.APPSTORE:     return "iphone";
                    // The branch taken under the fixed platform, giving "googleplay".
                    case ServicePlatform.GOOGLEPLAY:   return "googleplay";
                    default:    return "android";
                }
            }
        }

        //! サービスプラットフォーマー.
        public ServicePlatform SERVICE_PLATFORM
        {
            // Always GOOGLEPLAY. Because of this, CLIENT_VERSION, SERVICE_PLATFORM_PATH,
            // IS_GUEST_PLATFORM, AGE_REQUIREMENTS and IS_EVALUATIONABLE all resolve to their
            // non-TORVATRA values.
            get
            {
                return ServicePlatform.GOOGLEPLAY;
            }
        }
        
        
        public bool IS_GUEST_PLATFORM
        {
            // True for every platform except TORVATRA, so with the platform fixed above it is always
            // true.
            get { return (SERVICE_PLATFORM != ServicePlatform.TORVATRA); }
        }

        //! 年齢同意.
        public AgeRequirements AGE_REQUIREMENTS
        {
            get
            {
                // The limited age requirement applies only on TORVATRA, and the fixed platform never
                // reaches it.
                if (SERVICE_PLATFORM == ServicePlatform.TORVATRA) return AgeRequirements.LIMITED;
                return AgeRequirements.EVERYONE;
            }
        }

        //! レビューを書く
        public bool IS_EVALUATIONABLE
        {
            get
            {
                // Same test as IS_GUEST_PLATFORM, so the two properties always return equal
                // values.
                return (SERVICE_PLATFORM != ServicePlatform.TORVATRA);
            }
        }
    }
}
