/*
 * Boots the screen framework and relays Unity's lifecycle as messages. Awake empties the shared
 * Container and registers lazy lookups for the Engine, Dispatcher, UICamera and EventSystem, then
 * sends the awake event. In play mode Start waits for the subclass's OnEngineLoad coroutine before
 * sending the start event, and Update and LateUpdate forward per-frame events by SendMessage to
 * components on this GameObject. Loading controllers and views and creating actions are handed to
 * delegates set from outside, and each call returns null while its delegate is unset. Because the
 * class runs in edit mode, OnValidate rebuilds the registrations in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using Or.DI;

namespace MimeTia
{
    /// <summary>
    /// Engineが何かしら起動するときに必要なもの
    /// </summary>
    [ExecuteInEditMode]
    public abstract class Engine : MonoBehaviour
    {
        //-----------------------------------
        // Engine定義

        /// <summary>
        /// エンジン初期化イベント
        /// </summary>
        public const string             EVENT_ENGINE_AWAKE       = "OnEngineAwake";

        /// <summary>
        /// エンジン開始イベント
        /// </summary>
        public const string             EVENT_ENGINE_START       = "OnEngineStart";

        /// <summary>
        /// エンジン更新イベント
        /// </summary>
        public const string             EVENT_ENGINE_UPDATE      = "OnEngineUpdate";

        /// <summary>
        /// エンジン後方更新イベント
        /// </summary>
        public const string             EVENT_ENGINE_LATE_UPDATE = "OnEngineLateUpdate";

        /// <summary>
        /// エンジン終了時イベント
        /// </summary>
        public const string             EVENT_ENGINE_DESTROY     = "OnEngineDestroy";

        /// <summary>
        /// Controllerロード用リクエスト
        /// </summary>
        public class LoadRequest
        {
            // Controller名
            public string   name;

            // パス名
            public string   path;

            /// <summary>
            /// Dispatcher builds requests with a null path, so only the name is known to the load
            /// delegate.
            /// </summary>
            public LoadRequest(string name, string path)
            {
                this.name   = name;
                this.path   = path;
            }
        }

        /// <summary>
        /// Controllerのロード開始デリゲート
        /// </summary>
        public delegate IProgress LoadControllerDelegate(LoadRequest request, OnLoadedControllerDelegate onLoadedController);

        /// <summary>
        /// Controllerのロード完了デリゲート
        /// </summary>
        public delegate void OnLoadedControllerDelegate(string controllerPath, GameObject controller);

        /// <summary>
        /// Viewのロード開始デリゲート
        /// </summary>
        public delegate IProgress LoadViewDelegate(LoadRequest request, OnLoadedViewDelegate onLoadedView);

        /// <summary>
        /// Viewのロード完了デリゲート
        /// </summary>
        public delegate void OnLoadedViewDelegate(string viewPath, GameObject view);

        /// <summary>
        /// Actionのロード完了デリゲート
        /// </summary>
        public delegate void OnLoadedActionDelegate(string actionPath, GameObject action);

        // Controllerロードデリゲート
        private LoadControllerDelegate    m_loadControllerDelegate;

        // Viewロードデリゲート
        private LoadViewDelegate          m_loadViewDelegate;

        // Actionの作成デリゲート
        public delegate Action AddActionDelegate(View view, string actionName);
        /// <summary>
        /// Holds the factory AddAction calls to create an Action for a View.
        /// </summary>
        private AddActionDelegate         m_addActionDelegate;

        /// <summary>
        /// Design screen size; SetupUICamera uses its height for the orthographic camera.
        /// </summary>
        [SerializeField]
        private Vector2                   m_screenSize = Vector2.zero;
        public  Vector2                   screenSize
        {
            get { return m_screenSize; }
        }

        protected Engine()
        {

        }

        /// <summary>
        /// 開始時に呼ばれる
        /// </summary>
        void Awake()
        {
            // Container初期化
            Container.RemoveAll();

            // エンジンに必要なインスタンス
            SetupModules();

            // 初期化イベント通知
            SendMessage(EVENT_ENGINE_AWAKE, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 開始時に呼ばれる
        /// </summary>
        IEnumerator Start()
        {
            // In edit mode the component also starts, but no load runs and no start event is sent.
            if(!Application.isPlaying)
            {
                yield break;
            }

            // 非同期処理が多いので、同期処理を待つ
            yield return StartCoroutine(OnEngineLoad());

            // 開始イベント通知
            SendMessage(EVENT_ENGINE_START, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 開始時に呼ばれる
        /// </summary>
        protected abstract IEnumerator OnEngineLoad();

        /// <summary>
        /// 更新時に呼ばれる
        /// </summary>
        void Update()
        {
            // Components on this GameObject that define OnEngineUpdate, such as a Dispatcher,
            // receive this each frame in play mode only.
            if(!Application.isPlaying)
            {
                return;
            }

            // 更新イベント通知
            SendMessage(EVENT_ENGINE_UPDATE, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 更新後に呼ばれる
        /// </summary>
        void LateUpdate()
        {
            // Sent after every Update in play mode.
            if(!Application.isPlaying)
            {
                return;
            }

            // 更新完了通知
            SendMessage(EVENT_ENGINE_LATE_UPDATE, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Controllerロードデリゲートを設定
        /// </summary>
        public void SetLoadControllerDelegate(LoadControllerDelegate loadController)
        {
            // A later call replaces the earlier delegate; passing null disables controller
            // loading.
            m_loadControllerDelegate = loadController;
        }

        /// <summary>
        /// Controllerロード
        /// </summary>
        public IProgress LoadController(LoadRequest request, OnLoadedControllerDelegate onLoadedController)
        {
            // The delegate returns an IProgress the caller polls and reports the loaded prefab
            // through onLoadedController.
            if(null != m_loadControllerDelegate)
            {
                return m_loadControllerDelegate(request, onLoadedController);
            }

            // With no delegate set there is no progress object, and the callback is never invoked.
            return null;
        }

        /// <summary>
        /// Viewロードデリゲートを設定
        /// </summary>
        public void SetLoadViewDelegate(LoadViewDelegate loadView)
        {
            // Works like SetLoadControllerDelegate, but for views.
            m_loadViewDelegate = loadView;
        }

        /// <summary>
        /// Viewロード
        /// </summary>
        public IProgress LoadView(LoadRequest request, OnLoadedViewDelegate onLoadedView)
        {
            // Returns null with no delegate, so callers cannot wait on a view load.
            if(null != m_loadViewDelegate)
            {
                return m_loadViewDelegate(request, onLoadedView);
            }
            
            return null;
        }

        /// <summary>
        /// Actionデリゲートを設定
        /// </summary>
        public void SetAddActionDelegate(AddActionDelegate addActionDelegate)
        {
            // A later call replaces the earlier delegate.
            m_addActionDelegate = addActionDelegate;
        }

        /// <summary>
        /// ActionをViewに追加
        /// </summary>
        public Action AddAction(View view, string actionName)
        {
            // Returns the Action the delegate creates, or null if no delegate is set.
            if(null != m_addActionDelegate)
            {
                return m_addActionDelegate(view, actionName);
            }
            
            return null;
        }

        /// <summary>
        /// 必要なモジュールを初期化・インスタンス化
        /// </summary>
        protected virtual void SetupEngine()
        {
            // The lookup runs only on the first Container.Get, not here.
            Container.Set<Engine>(delegate()
            {
                return FindObjectOfType<Engine>();
            });
        }

        /// <summary>
        /// 必要なモジュールを初期化・インスタンス化
        /// </summary>
        protected virtual void SetupDispatcher()
        {
            // Finds the first Dispatcher in the scene on first use; if none exists, null is
            // cached.
            Container.Set<Dispatcher>(delegate()
            {
                return FindObjectOfType<Dispatcher>();
            });
        }

        /// <summary>
        /// 必要なモジュールを初期化・インスタンス化
        /// </summary>
        protected virtual void SetupUICamera()
        {
            // Camera setup happens at first lookup, so it uses the m_screenSize value of that
            // moment.
            Container.Set<UICamera>(delegate()
            {
                UICamera uiCamera   = FindObjectOfType<UICamera>();
                if(null != uiCamera)
                {
                    uiCamera.GetComponent<Camera>().orthographic = true;
                    // orthographicSize is half the visible height in world units; a height of 1080
                    // gives 540, so 1080 units fit vertically, one per design pixel.
                    uiCamera.GetComponent<Camera>().orthographicSize = m_screenSize.y * 0.5f;
                }
                return uiCamera;
            });
        }

        /// <summary>
        /// 必要なモジュールを初期化・インスタンス化
        /// </summary>
        protected virtual void SetupEventSystem()
        {
            // Dispatcher disables and re-enables the object of this EventSystem during
            // transitions.
            Container.Set<EventSystem>(delegate()
            {
                return FindObjectOfType<EventSystem>();
            });
        }

        /// <summary>
        /// 必要なモジュールを初期化・インスタンス化
        /// </summary>
        protected virtual void SetupModules()
        {
            // Each setup registers one type name; Container logs an error and throws on a name
            // that is already registered, so these run only after the Container has been cleared.
            SetupEngine();
            SetupDispatcher();
            SetupUICamera();
            SetupEventSystem();
        }

        /// <summary>
        /// 消失時に呼ばれる
        /// </summary>
        void OnDestroy()
        {
            // 終了通知
            SendMessage(EVENT_ENGINE_DESTROY, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// エディタからは編集可能なので呼ばれる
        /// </summary>
        void OnValidate()
        {
            // Only edit-mode inspector changes rebuild the registrations.
            if(Application.isPlaying)
            {
                return;
            }

            // Clearing first lets SetupModules register the same names again.
            Container.RemoveAll();

            // クラス設定
            SetupModules();
        }
    }
}
