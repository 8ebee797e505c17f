/*
 * Builds an Android demo screen that copies this sample's log messages both to the Unity console
 * and to a scrolling on-screen list, and wires three buttons to login, logout and a POST request
 * through OlgId.Client. Awake does all setup in order: it filters the shared UniRx log stream,
 * attaches two subscriptions to it, hooks the clear button, initializes the client with a fixed
 * Config, and only then attaches the click handlers. Each handler shows the loading overlay, and
 * Finally hides it again whether the call succeeds or fails. Errors are matched by type through
 * chained CatchIgnore handlers before the success callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

using Logger = UniRx.Diagnostics.Logger;

namespace TORVATRA.Unity.Sample
{
	using Config = OlgId.Config;

	public class AndroidSample : MonoBehaviour
	{
		/// <summary>
		/// Used both to name the logger and to filter the global listener, so only this sample's
		/// messages reach the console and the on-screen list.
		/// </summary>
		const string LoggerName = "TORVATRA OLGID SDK";
		readonly Logger logger = new Logger(LoggerName);
		/// <summary>
		/// Holds log rows hidden by the clear button so new messages reuse them instead of
		/// instantiating the prefab again; every Text on it is inactive but still parented under
		/// the scroll content.
		/// </summary>
		readonly Stack<Text> textObjectCache = new Stack<Text>();

		public Text OlgIdText;
		public Button ClearAllLogsButton;
		public ScrollRect LogViewScrollRect;
		public GameObject LogViewItemPrefab;
		public CanvasGroup LoadingView;
		public Button LoginButton;
		public Button LogoutButton;
		public Button PostMakeRequestButton;

		void Awake()
		{
			// ObservableLogger.Listener carries messages from every UniRx Logger; the name filter
			// keeps other loggers' output out of both views.
			var listener = ObservableLogger.Listener
				.Where(x => x.LoggerName == LoggerName);

			// Adds a prefix and forwards each entry to Unity's Debug log; AddTo ties the
			// subscription to this component so it is disposed when the component is destroyed.
			var entryStream = listener
				.Select(x => new LogEntry(
					x.LoggerName,
					x.LogType,
					x.Timestamp,
					"[TORVATRA OLGID SDK]: " + x.Message,
					x.Context,
					x.Exception,
					x.StackTrace,
					x.State
				))
				.ObserveOnMainThread()
				.LogToUnityDebug()
				.AddTo(this);

			// A second subscription to the same filtered stream shows the unprefixed message on
			// screen; ObserveOnMainThread keeps UI changes on Unity's main thread even if a
			// message is logged elsewhere.
			var entryText = listener
				.ObserveOnMainThread()
				.Subscribe(x =>
				{
					Text text;
					// A reused row is moved to the last sibling index so it appears below the rows
					// still visible; with 5 children under content it goes to index 4.
					if (textObjectCache.Count > 0)
					{
						text = textObjectCache.Pop();
						text.rectTransform.SetSiblingIndex(text.rectTransform.parent.childCount - 1);
						text.gameObject.SetActive(true);
					}
					else
					{
						// A new row starts with no parent; SetParent below attaches it to the
						// scroll content.
						text = Instantiate(LogViewItemPrefab).GetComponent<Text>();
					}
					text.text = x.Message;
					// Exception is magenta, Warning yellow, Error and Assert both red, and every
					// other type white.
					switch (x.LogType)
					{
						case LogType.Exception:
							text.color = Color.magenta;
							break;
						case LogType.Warning:
							text.color = Color.yellow;
							break;
						case LogType.Error:
							text.color = Color.red;
							break;
						case LogType.Assert:
							text.color = Color.red;
							break;
						default:
							text.color = Color.white;
							break;
					}
					// worldPositionStays false keeps the prefab's local layout, and a
					// normalizedPosition of (0, 0) scrolls to the bottom so the newest row is
					// visible.
					text.rectTransform.SetParent(LogViewScrollRect.content, false);
					LogViewScrollRect.normalizedPosition = new Vector2(0f, 0f);
				})
				.AddTo(this);

			ClearAllLogsButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					// Enumerating a Transform yields its direct children; skipping inactive ones
					// stops a row already on the stack from being pushed twice.
					foreach (RectTransform t in LogViewScrollRect.content)
					{
						if (!t.gameObject.activeSelf) continue;
						t.gameObject.SetActive(false);
						textObjectCache.Push(t.gameObject.GetComponent<Text>());
					}
					OlgIdText.text = "未取得";
				});

			// The client is initialized here, before any click handler is attached; the signature
			// public key is left null.
			var initialConfig = new Config()
			{
				AppId = "YOUR_APP_ID",
				ConsumerKey = "YOUR_CONSUMER_KEY",
				ConsumerSecret = "YOUR_CONSUMER_SECRET",
				ClientId = String.Empty,
				ClientSecret = String.Empty,
				RedirectUrl = "comdmmandroidsdkolgidnativesample://auth",
				ValidationCallbackUrl = "https://sandbox-game.example/stb/receive.php",
				IsSandbox = true,
				OAuthSignaturePublicKey = null,
			};
			OlgId.Client.Initialize(initialConfig);

			LoginButton.onClick.AddListener(() =>
			{
				logger.Log("ログイン 開始");
				ShowLoading();
				// Sent with the login call; the keys and values include an ASCII space, full-width
				// digits and U+3000 ideographic spaces.
				var queryParameters = new Dictionary<string, string>()
				{
					{ "key 1", "value 1" },
					{ "キー\u3000２", "バリュー\u3000２" },
				};
				// CatchIgnore handlers are chained, so an error is handled by the first one whose
				// type matches and the stream then ends with no value, which means the success
				// callback below does not run.
				OlgId.Client.Login(queryParameters)
				.Finally(() =>
				{
					HideLoading();
				})
				.CatchIgnore((OlgId.OlgIdCancelledException error) =>
				{
					logger.Warning("ログイン 失敗");
					logger.Warning("キャンセルされました");
					logger.Log("\n");
				})
				.CatchIgnore((OlgId.OlgIdException error) =>
				{
					logger.Error("ログイン 失敗");
					logger.ErrorFormat("Cancelled: {0}", error.Cancelled);
					logger.ErrorFormat("Error Code: {0}", error.ErrorCode);
					logger.ErrorFormat("Error Message: {0}", error.Message);
					logger.Exception(error);
					logger.Log("\n");
				})
				.CatchIgnore((Exception error) =>
				{
					logger.Error("ログイン 失敗");
					logger.ErrorFormat("Error Message: {0}", error.Message);
					logger.Exception(error);
					logger.Log("\n");
				})
				.Subscribe(result =>
				{
					logger.Log("ログイン 正常終了");
					logger.LogFormat("取得された OLG ID: {0}", result.OlgId);
					logger.Log("Config.ValidationCallbackUrl のレスポンス");
					logger.LogFormat("Status Code: {0}", result.CallbackStatusCode);
					logger.LogFormat("Body: {0}", result.CallbackResponseBody);
					logger.Log("\n");
					OlgIdText.text = result.OlgId;
				});
			});

			LogoutButton.onClick.AddListener(() =>
			{
				logger.Log("ログアウト 開始");
				ShowLoading();
				// Same pattern as login, but success only writes log lines and leaves the OLG ID
				// label unchanged.
				OlgId.Client.Logout()
				.Finally(() =>
				{
					HideLoading();
				})
				.CatchIgnore((OlgId.OlgIdCancelledException error) =>
				{
					logger.Warning("ログアウト 失敗");
					logger.Warning("キャンセルされました");
					logger.Log("\n");
				})
				.CatchIgnore((OlgId.OlgIdException error) =>
				{
					logger.Error("ログアウト 失敗");
					logger.ErrorFormat("Cancelled: {0}", error.Cancelled);
					logger.ErrorFormat("Error Code: {0}", error.ErrorCode);
					logger.ErrorFormat("Error Message: {0}", error.Message);
					logger.Exception(error);
					logger.Log("\n");
				})
				.CatchIgnore((Exception error) =>
				{
					logger.Error("ログアウト 失敗");
					logger.ErrorFormat("Error Message: {0}", error.Message);
					logger.Exception(error);
					logger.Log("\n");
				})
				.Subscribe(result =>
				{
					logger.Log("ログアウト 正常終了");
					logger.Log("\n");
				});
			});

			PostMakeRequestButton.onClick.AddListener(() =>
			{
				logger.Log("MakeRequest 開始");
				ShowLoading();
				var url = "http://payment.example/sg/sbx-app/payment_callback.php?name=common1";
				var parameters = new Dictionary<string, string>()
				{
					{ "key1", "value1" },
					{ "key2", "バリュー2" },
				};
				// There is no OlgIdCancelledException handler here, so such an error falls to
				// whichever later handler's type matches.
				OlgId.Client.PostMakeRequest(url, parameters)
				.Finally(() =>
				{
					HideLoading();
				})
				.CatchIgnore((OlgId.OlgIdException error) =>
				{
					logger.Error("MakeRequest 失敗");
					logger.ErrorFormat("Cancelled: {0}", error.Cancelled);
					logger.ErrorFormat("Error Code: {0}", error.ErrorCode);
					logger.ErrorFormat("Error Message: {0}", error.Message);
					logger.Exception(error);
					logger.Log("\n");
				})
				.CatchIgnore((Exception error) =>
				{
					logger.Error("MakeRequest 失敗");
					logger.ErrorFormat("Error Message: {0}", error.Message);
					logger.Exception(error);
					logger.Log("\n");
				})
				.Subscribe(result =>
				{
					logger.Log("MakeRequest 正常終了");
					logger.Log("StatusCode: " + result.StatusCode);
					logger.Log("Body:\n" + result.Body);
					logger.Log("Headers:");
					// One line per header, indented with a tab.
					foreach (var kvp in result.Headers)
					{
						logger.LogFormat("\t{0}: {1}", kvp.Key, kvp.Value);
					}
					logger.Log("\n");
				});
			});
		}

		/// <summary>
		/// The overlay is shown and hidden by toggling its GameObject's active state.
		/// </summary>
		void ShowLoading()
		{
			LoadingView.gameObject.SetActive(true);
		}

		void HideLoading()
		{
			LoadingView.gameObject.SetActive(false);
		}
	}
}
