/*
 * Bridges the native authentication plugin through a persistent singleton MonoBehaviour. Awake
 * registers the first instance, creates the OpenAuth and OlgId wrappers, sets isInitialized and
 * runs queued Initialized handlers once; the static getters throw until then. Native code reports
 * finished tasks by calling ReceiveTaskEvent on this object with JSON. That JSON is turned into a
 * TaskEventArgs and passed to every listener on the shared erh delegate. The Config property
 * stores auth settings and forwards them to the client only when all of them are present.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using LitJson;
using System.Linq;

namespace TORVATRA.Unity {
    public class Torvatra : MonoBehaviour {
    
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static Torvatra _instance;
		/// <summary>
		/// DMMオープンAPI
		/// </summary>
		private static Api.TorvatraOpenAuth _TorvatraOpenAuth;
		/// <summary>
		/// DMMオルグID
		/// </summary>
		private static Api.TorvatraOlgId _TorvatraOlgId;
        /// <summary>
        /// アクセストークン
        /// </summary>
        private static Model.AccessToken _AccessToken;

        /// <summary>
        /// Dmmクラスの初期化
        /// </summary>
        private static EventHandler _Initialize;

        /// <summary>
        /// この環境にインストールされた情報
        /// </summary>
		private TORVATRA.Unity.OlgId.Config config;

        /// <summary>
        /// タスクイベントが終了した時発生するデリゲート
        /// </summary>
        private static TaskEventHandler erh;

		private static Func<JsonData, string> eri;

        /// <summary>
        /// Synchronized accessors over erh, the same delegate that RegisterTaskEventListener and
        /// UnregisterTaskEventListener change.
        /// </summary>
        private static event TaskEventHandler _TaskEventListener {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { erh += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { erh -= value; }
        }

        /// <summary>
        /// "__Internal" binds to native code linked into the app binary, as Unity does on iOS.
        /// </summary>
        [DllImport ("__Internal")]
        private static extern void showDialog(string title, string message);

		/// <summary>
		/// Dmmクラスが初期化されたときに発生する処理.
		/// </summary>
		/// <remarks>
		/// <list type="bullet">
		/// <item><description>isInitializedがfalseのときにEventHandlerを登録すると、isInitializedがtrueになった段階で、登録したEventHandlerが呼び出される。</description></item>
		/// <item><description>Initializedによって呼び出されるEventHandlerは一度限りとなり、二度と呼び出されない。</description></item>
		/// </list>
		/// </remarks>
        public static event EventHandler Initialized {
			// A subscriber added after initialization is invoked at once with the instance and
			// never stored. Earlier subscribers are queued for Awake.
			add {
				if (Torvatra.isInitialized) {
					value.Invoke(Torvatra._instance, EventArgs.Empty);
				}
				else {
					Torvatra._Initialize += value;
				}
			}
			remove {
				Torvatra._Initialize -= value;
			}
        }

        /// <summary>
        /// Plugins機能が初期化済であるどうかのフラグ
        /// </summary>
		public static bool isInitialized { get; private set; }

		public static Torvatra Instance {
			// Throws InvalidOperationException until the first Awake has set isInitialized, so
			// callers must wait for Initialized.
			get { if (!isInitialized) throw new System.InvalidOperationException("TORVATRA SDK is not initialized"); return _instance; }
		}

		/// <summary>
		/// DMMオープンAPIのインスタンスを取得する
		/// </summary>
		/// <value>The open auth.</value>
		public static Api.TorvatraOpenAuth OpenAuth {
			get { if (!isInitialized) throw new System.InvalidOperationException("TORVATRA SDK is not initialized"); return _TorvatraOpenAuth; }
		}

		/// <summary>
		/// DMMオルグIDのインスタンスを取得する
		/// </summary>
		/// <value>DMMオルグID.</value>
		public static Api.TorvatraOlgId OlgId {
			get { if (!isInitialized) throw new System.InvalidOperationException("TORVATRA SDK is not initialized"); return _TorvatraOlgId; }
		}

        /// <summary>
        /// 生成イベントが発生したとき処理
        /// </summary>
        private void Awake() {
			// シングルトン化
            if (Torvatra._instance != null)
                return;

			// Only the first component gets here, because later ones return above. Keeping its
			// object across scene loads lets native callbacks addressed by object name still find
			// it.
			GameObject.DontDestroyOnLoad(this.gameObject);
            Torvatra._instance = this;
            
			Torvatra._TorvatraOpenAuth = new Api.TorvatraOpenAuth();
			Torvatra._TorvatraOlgId = new Api.TorvatraOlgId();

			// Set before the queued handlers run, so they can read Instance, OpenAuth and OlgId
			// without throwing.
			Torvatra.isInitialized = true;

			// Initializedの処理を呼び出す
			if (Torvatra._Initialize != null) {
				// Runs once and is then cleared; anyone subscribing later is handled directly by
				// the add accessor.
				Torvatra._Initialize(this, EventArgs.Empty);
				// 一度きりの呼出。EventHandlerの参照を解除する
				Torvatra._Initialize = null;
			}
        }

		// Use this for initialization
		private void Start () {

		}
	
		// Update is called once per frame
		private void Update () {

		}

		/// <summary>
		/// タスクイベントが終了した時のイベントリスナ追加メソッド</summary>
		/// <param name='listener'>
		/// リスナ.
		/// </param>
		public static void RegisterTaskEventListener(TaskEventHandler listener) {
			// Adds to the same erh delegate, so each listener receives every task event and must
			// filter by MethodType itself.
			erh += listener;
		}

		/// <summary>
		/// タスクイベントが終了した時のイベントリスナ削除メソッド</summary>
		/// <param name='listener'>
		/// リスナ.
		/// </param>
		public static void UnregisterTaskEventListener(TaskEventHandler listener) {
			erh -= listener;
		}

		public static void callShowDialog(string title, string message) {
			showDialog(title, message);
		}

        /// <summary>
        /// タスクイベント終了時のコールバックイベント
        /// この関数は、Plugins側から呼び出される
        /// </summary>
        /// <remarks>
        /// タスクは非同期で行われる。
        /// </remarks>
        private void ReceiveTaskEvent(string json) {

			// JSONデコードしてTaskEventArgsを作成
			JsonData obj = JsonMapper.ToObject(json);
			// The JSON is expected to carry methodType and eventType as integers, which are cast
			// straight to the enums.
			TaskEventMethodType methodType = (TaskEventMethodType)(int)obj["methodType"];
			TaskEventType eventType = (TaskEventType)(int)obj["eventType"];

			JsonData resultObj = obj["result"];
			string error = obj["error"] != null ? (string)obj["error"] : null;
			
			TaskEventArgs args = new TaskEventArgs(methodType, eventType);
			// The result is kept as a plain value by JSON type. Objects stay as JsonData, and
			// arrays become string arrays, so [1,2] becomes {"1","2"}.
			if (resultObj != null) {
				object resultObject = null;
				if (resultObj.IsString) {
					resultObject = (string)resultObj;
				}
				else if (resultObj.IsInt) {
					resultObject = (int)resultObj;
				}
				else if (resultObj.IsDouble) {
					resultObject = (double)resultObj;
				}
				else if (resultObj.IsBoolean) {
					resultObject = (bool)resultObj;
				}
				else if (resultObj.IsObject) {
					resultObject = resultObj;
				}
				else if (resultObj.IsArray) {
					resultObject = resultObj.Cast<JsonData>().Select(d => d.ToString()).ToArray();
				}
				args.Parameters["result"] = resultObject;
			}
			if (error != null) {
				args.Parameters["error"] = error;
			}
			
			// Listeners run synchronously on the object that received the native call.
			if (Torvatra.erh != null) {
				Torvatra.erh(this, args);
			}

        }
            
        internal TORVATRA.Unity.OlgId.Config Config {
			get {
				return this.config;
			}
			// A partial config is stored but not forwarded. If ClientId, ClientSecret and
			// RedirectUrl are set while AppId is null, the values are kept but Client.Initialize
			// is not called.
			set {
				this.config = value;
				// 画面内に設定値が変更されたら設定クラスにも値を反映する
				if (
					this.config.AppId != null &&
					this.config.ConsumerKey != null &&
					this.config.ConsumerSecret != null &&
					this.config.ClientId != null &&
					this.config.ClientSecret != null &&
					this.config.RedirectUrl != null &&
					this.config.ValidationCallbackUrl != null
				) {
					TORVATRA.Unity.OlgId.Client.Initialize(this.config);
				}
			}
		}

    }
    
    /// <summary>
    /// DMMタスクイベント終了時に発生する Event Arguments
    /// </summary>
    public class TaskEventArgs : EventArgs {
        /// <summary>
        /// Parameters starts empty, and ReceiveTaskEvent adds the "result" and "error" keys only
        /// when those values are present.
        /// </summary>
        public TaskEventArgs(TaskEventMethodType methodType, TaskEventType eventType) {
            this.MethodType = methodType;
            this.EventType = eventType;
			this.Parameters = new Dictionary< string, object >();
        }
        /// <summary>
        /// メソッドの種類
        /// </summary>
        public TaskEventMethodType MethodType { get; private set; }
        /// <summary>
        /// タスクイベントの種類
        /// </summary>
        public TaskEventType EventType { get; private set; }
        /// <summary>
        /// 結果と エラー情報を保管するディクショナリ
        /// </summary>
        internal IDictionary< string, object > Parameters { get; private set; }
        /// <summary>
        /// イベント終了したときの結果
        /// 
        /// 内容
        /// {
        /// 	String resultValue
        /// }
        /// </summary>
        public object Result {
            get {
				object result;
				// Gives null when no result was stored.
				if (Parameters.TryGetValue("result", out result)) {
					return result;
				}
				return null;
            }
        }
        /// <summary>
        /// エラーが発生したときの値
        /// 
        /// 内容
        /// {
        /// 	Exception error
        /// }
        /// </summary>
		public Exception Error {
			get {
				object error;
				if (Parameters.TryGetValue("error", out error)) {
					// Builds a new Exception on each read, so two reads return different objects
					// with the same message.
					return new Exception((string)error);
				}
				return null;
			}
		}
    }
    
}
