/*
 * Runs the startup sequence as one coroutine and then moves to the title action. On first entry it
 * rejects non-genuine iPhone builds. It then, in order, shows the debug login popup, waits for the
 * asset cache, applies device settings, initializes the user, fetches server version data and runs
 * platform authorization. A static flag makes later entries skip all of that, but every entry
 * still requests maintenance status. Failures go to engine.error, and the response handlers write
 * engine config values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Net;
using Or.Net;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Types;
using UnityEngine;
using Or.DI;
using Brirezo.Services;


namespace Brirezo.Views {

	public class BootstrapAction : Brirezo.Core.Action<BootstrapView> {

		/// <summary>
		/// 1024 × 1024 × 1024 = 1,073,741,824 bytes (1 GiB), which still fits in an int.
		/// </summary>
		private const int MAX_CACHE_SIZE = 1024 * 1024 * 1024;

		/// <summary>
		/// Static, so it outlives this action: ErrorAction and MaintenanceAction move back here,
		/// and those re-entries go straight to the maintenance check.
		/// </summary>
		private static bool s_initialized = false;

		private void OnViewMoved() {
			StartCoroutine(Initialize());
		}

		private IEnumerator Initialize() {

			if (!s_initialized) {
				// 脱獄チェック（ios）
				if (Application.platform == RuntimePlatform.IPhonePlayer && (!Application.genuineCheckAvailable || !Application.genuine)) {
					engine.error.NetworkFailed();
					yield break;
				}

				// デバッグ
				yield return StartCoroutine(SetupDebugLogin());
				yield return null;

				// キャッシュ
				yield return StartCoroutine(SetupCache());
				yield return null;
				
				// 端末セットアップ
				yield return StartCoroutine(SetupDevice());
				yield return null;
			
				// ユーザーセットアップ
				engine.user.Initialize();
				yield return null;

				// サーバー情報取得
				yield return StartCoroutine(SetupServer());
				yield return null;

				// DMMゲストプラットフォーム認証
				yield return StartCoroutine(SetupTorvatra());
				yield return null;
			}
			s_initialized = true;

			// メンテナンス情報
			yield return StartCoroutine(GetMaintenance());
			yield return null;

			yield return null;

			// タイトル画面へ
			dispatcher.MoveAction<TitleAction>();
		}

		private IEnumerator SetupDebugLogin() {
			if (!engine.config.general.IS_DEBUG_LOGIN) {
				yield break;
			}

			bool isDone = false;
			// The popup's result callback only flips isDone, and the loop below polls it once per
			// frame until the popup closes.
			dispatcher.AddPopupAction<DebugLoginAction>(null, null, (ActionResult r) => { isDone = true; });

			while (!isDone) {
				yield return null;
			}
		}

		/// <summary>
		/// キャッシュをセットアップします
		/// </summary>
		private IEnumerator SetupCache() {
			// The disk limit is assigned only once Caching reports both ready and enabled.
			while (!Caching.ready || !Caching.enabled) {
				yield return null;
			}
			Caching.maximumAvailableDiskSpace = MAX_CACHE_SIZE;
		}

		/// <summary>
		/// デバイスをセットアップします
		/// </summary>
		private IEnumerator SetupDevice() {

			// スリープなし
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// 動作設定
			Application.targetFrameRate = engine.config.general.TARGET_FRAME_RATE;

			HttpRequester http = Container.Get<HttpRequester>();
			// Caps connections at the processor count without raising the requester's own limit:
			// with 8 processors and a limit of 4 it stays 4, and with 2 processors it becomes 2.
			http.maxConnections = Mathf.Clamp(DeviceService.processorCount, 1, http.maxConnections);

			// デバイス設定読み込み
			engine.userSettings.LoadDeviceSettings();

			yield break;
		}

		/// <summary>
		/// サーバー情報をセットアップします
		/// </summary>
		private IEnumerator SetupServer() {
			// The version request runs only for guest-platform builds.
			if (!engine.config.general.IS_GUEST_PLATFORM) {
				yield break;
			}

			var url = PathHelper.Combine(engine.config.general.INITIALIZE_URI, engine.config.general.GET_VERSION_PATH);
			var req = new Brirezo.Net.HttpRequest();
			var items = new Dictionary<string, object>() {
				{"platform_type_id", engine.config.general.SERVICE_PLATFORM},
				{"platform_id", engine.user.guestPlatformId},
				{"secure_token", engine.user.guestSecureToken},
				{"version_id", engine.config.general.IOS_CLIENT_VERSION},
				{"version_code", engine.config.general.IOS_CLIENT_VERSION_CODE},
			};
			// One handler serves both success and failure, and OnGetVersion tells them apart
			// through res.success.
			req.Post(url, items, null, OnGetVersion, OnGetVersion);
			req.Request();
			while (!req.isDone) {
				yield return null;
			}
			yield return null;
		}

		/// <summary>
		/// A missing, unparsable or status-less response reports a network failure and returns.
		/// Otherwise the switch only routes the status code. The optional store, payment and
		/// linkable fields are still applied afterwards whatever the status was, and empty URI
		/// strings are ignored.
		/// </summary>
		private void OnGetVersion(Or.Net.HttpRequest req, Or.Net.HttpResponse res) {
			JsonDictionary rsp = null;
			if (res.success) {
				rsp = (JsonDictionary)Json.Deserialize(res.text);
			}
			if (rsp == null || !rsp.ContainsKey("status_code")) {
				engine.error.NetworkFailed();
				return;
			}
			
			switch ((int)rsp["status_code"]) {
			case (int)StatusCode.Success:
				break;
			case (int)StatusCode.NeedMigration:
				// ログインURLを設定
				engine.config.SetupLoginUri((string)rsp["uri"]);
				break;
			default:
				engine.error.RpcFailed((int)rsp["status_code"]);
				break;
			}
			
			if (rsp.ContainsKey("app_store_uri") && !string.IsNullOrEmpty((string)rsp["app_store_uri"])) {
				engine.config.SetupAppStoreUri((string)rsp["app_store_uri"]);
			}
			
			if (rsp.ContainsKey("payment_uri") && !string.IsNullOrEmpty((string)rsp["payment_uri"])) {
				engine.config.SetupPaymentUri((string)rsp["payment_uri"]);
			}

			// TorvatraLinkble
			if (rsp.ContainsKey("torvatra_linkable")) {
				engine.config.SetupTorvatraLinkable((bool)rsp["torvatra_linkable"]);
			}
		}

		/// <summary>
		/// メンテナンス状態をセットアップします
		/// </summary>
		private IEnumerator GetMaintenance() {
			var url = PathHelper.Combine(engine.config.general.LOGIN_URI, engine.config.general.MAINTENANCE_PATH);
			var req = new Brirezo.Net.HttpRequest();
			var items = new Dictionary<string, object>() {
				{"platform_type_id", engine.config.general.SERVICE_PLATFORM},
			};
			
			req.Post(url, items, null, OnGetMaintenance, OnGetMaintenance);
			req.Request();
			while (!req.isDone) {
				yield return null;
			}
			yield return null;
		}
		
		private void OnGetMaintenance(Or.Net.HttpRequest req, Or.Net.HttpResponse res) {
			// A failed request or unparsable body gives null and reports a network failure. A body
			// that parses to a dictionary reports maintenance, and any other value lets startup
			// continue.
			var rsp = res.success ? Json.Deserialize(res.text) : null;
			
			if ((rsp == null) || rsp.IsDictionary) {
				if (rsp == null) {
					engine.error.NetworkFailed();
				}
				else {
					engine.error.Maintenance();
				}
				return;
			}
		}

		/// <summary>
		/// DMMゲストプラットフォーム認証をセットアップします
		/// </summary>
		private IEnumerator SetupTorvatra() {
			// Authorization is skipped under debug login and on non-mobile platforms.
			if (engine.config.general.IS_DEBUG_LOGIN || !Application.isMobilePlatform) {
				yield break;
			}
			var torvatra = Container.Get<TorvatraService>();
			yield return torvatra.Authorize();
		}

		/// <summary>
		/// ネットワークレスポンスの出力を行います
		/// </summary>
		private void OutputLog(string message) {
			// Logs only when OUTPUT_NETWORK_RESPONSE is on.
			if (engine.config.general.OUTPUT_NETWORK_RESPONSE) {
				Debug.Log (message);
			}
		}
	}

}
