/*
 * Shows one in-app web page at a time in a WebViewObject component added to this game object, and
 * turns messages from the page into handler calls. Open blocks game input through
 * Engine.interactable, loads the URL (switched to https when the config asks for it) and starts a
 * coroutine that forwards typed characters and maps Escape to browser back. Close is reached
 * directly or from the page's close and session-expired messages; it stops that coroutine,
 * destroys the component and restores input. Pages can also ask to open a preset external URL by
 * index, or a URL built from app config paths.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brirezo.Services
{
    /// <summary>
    /// WebViewサービス
    /// </summary>
    public sealed class WebViewService : MonoBehaviour, IService
    {
        //***********************************************************************
        // constant
        //***********************************************************************
        #region constant
        /// <summary>
        /// 外部URLのリスト
        /// </summary>
        [System.Serializable]
        private struct ExternalUrl
        {
            /// <summary>名前</summary>
            public string name;
            /// <summary>URL</summary>
            public string url;
        }
        #endregion
        //***********************************************************************
        // field
        //***********************************************************************
        #region field
        /// <summary>WebViewオブジェクト</summary>
        private WebViewObject m_webview;
        /// <summary>呼び出し登録済みのハンドラ</summary>
        private List<string> m_handlerKeys = new List<string>
        {
            "OnCloseWebView",
            "OnSessionExpiredWebView",
            "OnOpenExternalUrlWebView",
            "OnOpenTwitter"
        };
        /// <summary>オブザーバー用の参照</summary>
        private Coroutine m_observer;
        /// <summary>
        /// Filled in the Inspector. OnOpenExternalUrlWebView opens these by index, so pages carry
        /// only a number, never the address itself.
        /// </summary>
        [SerializeField] ExternalUrl[] m_externalUrls;
        #endregion
        //***********************************************************************
        // method
        //***********************************************************************
        #region method
        /// <summary>
        /// 開く
        /// </summary>
        /// <param name="url">URL</param>
        public void Open(string url)
        {
            // Only one web view may exist at a time, so a second Open before Close throws.
            if (null != m_webview)
            {
                throw new System.InvalidOperationException();
            }
            if (!string.IsNullOrEmpty(url))
            {
                var config = Container.Get<ConfigService>();
                if(config.general.isHttps)
                {
                    if(url.IndexOf("http://") >= 0)
                    {
                        url = url.Replace("http://", "https://");
                    }
                }
            }
            var engine = Container.Get<Engine>();
            engine.interactable = false;
            // インスタンス化
            m_webview = gameObject.AddComponent<WebViewObject>();
            m_webview.Init(OnWebViewMessage);
            m_webview.SetVisibility(true);
            m_webview.LoadURL(url);
            StartObserver();
        }
        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            if (null == m_webview)
            {
                return;
            }
            StopObserver();
            Destroy(m_webview);
            m_webview = null;
            var engine = Container.Get<Engine>();
            engine.interactable = true;
        }
        /// <summary>
        /// WebViewのメッセージ
        /// </summary>
        /// <param name="message">URLの最後の文字列</param>
        private void OnWebViewMessage(string message)
        {
            // Messages have the form HandlerName?query. The split keeps at most two parts, so only
            // the first question mark separates them, and a message without one gives an empty
            // query.
            var queries = message.Split(new string[] { "?" }, 2, System.StringSplitOptions.None);
            if (queries.Length <= 0)
            {
                return;
            }
            var key = queries[0];
            var query = queries.Length <= 1 ? string.Empty : queries[1];
            // Only the names listed in m_handlerKeys are dispatched. SendMessage then calls the
            // matching method on this game object's components, here the private handlers below,
            // and raises no error if none exists.
            if (!m_handlerKeys.Contains(key))
            {
                return;
            }
            SendMessage(key, query, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// WebViewを閉じるメッセージ
        /// </summary>
        /// <param name="query"></param>
        void OnCloseWebView(string query)
        {
            Close();
        }
        /// <summary>
        /// セッション期限切れ
        /// </summary>
        /// <param name="query"></param>
        void OnSessionExpiredWebView(string query)
        {
            Close();
        }
        /// <summary>
        /// 外部ページを開くメッセージ
        /// </summary>
        /// <param name="query">クエリ文字列にハードコードされたままだと、URLが拡散する恐れがあるため</param>
        void OnOpenExternalUrlWebView(string query)
        {
            // Closes first, then looks up the index. A non-numeric query, or an index at or past
            // the array length, opens nothing.
            Close();
            int i = 0;
            if (!int.TryParse(query, out i))
            {
                return;
            }
            if (m_externalUrls.Length <= i)
            {
                return;
            }
            Application.OpenURL(m_externalUrls[i].url);
        }
        //--------------------------------
        // オブザーバ
        //--------------------------------
        void StopObserver()
        {
            if (m_observer != null)
            {
                StopCoroutine(m_observer);
            }
            m_observer = null;
        }
        void StartObserver()
        {
            // Stopping first keeps at most one observer running.
            StopObserver();
            m_observer = StartCoroutine(InputObserver());
        }
        /// <summary>
        /// キー監視
        /// </summary>
        /// <returns></returns>
        IEnumerator InputObserver()
        {
            // The loop ends by itself once Close clears m_webview.
            while (null != m_webview)
            {
                // Input.inputString holds the characters typed this frame, and each one is sent to
                // the page separately.
                var input = Input.inputString;
                if (!string.IsNullOrEmpty(input))
                {
                    for (var i = 0; i < input.Length; ++i)
                    {
                        m_webview.SetKeyString(input[i].ToString());
                    }
                }
                // GetKeyDown is true only on the frame Escape is pressed, so holding it calls
                // history.back() once.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    m_webview.EvaluateJS(@"history.back();");
                }
                yield return null;
            }
        }
        /// <summary>
        /// twitter
        /// </summary>
        /// <param name="message"></param>
        void OnOpenTwitter(string message)
        {
            // The message becomes the last path segment of a URL built from the configured app URI
            // and paths, which the device then opens outside the app.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            var engine = Container.Get<Engine>();
            var tweetUrl = PathHelper.Combine(
                engine.config.general.APP_URI,
                engine.config.general.SERVICE_PLATFORM_PATH,
                engine.config.general.WEBVIEW_PATH,
                message
            );
            Application.OpenURL(tweetUrl);
        }
        #endregion
    }
}
