/*
 * Boots the app's runtime. On Awake it empties the Or.DI Container and registers a lambda for each
 * engine, camera, input and service type. Most lambdas look up a scene object with
 * FindObjectOfType, and a few construct a plain instance. Each Unity lifecycle callback is passed
 * on with SendMessage to the components on the same GameObject, under the EVENT_ENGINE_* names.
 * Start hides the active views and, unless the dispatcher already holds a reservation, moves to
 * BootstrapAction. When the ErrorService reports an error, Update runs a teardown over several
 * frames that ends in an alert and a new navigation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using MimeTia;
using Or.DI;
using Or.Net;
using Brirezo;
using Brirezo.Sound;
using Brirezo.Services;

namespace Brirezo.Core
{
    public class Engine : MonoBehaviour
    {
        /// <summary>
        /// Method names sent through SendMessage to every component on the engine's GameObject at
        /// each lifecycle stage; a receiver needs a method with exactly this name, and
        /// DontRequireReceiver means nobody has to listen.
        /// </summary>
        public const string EVENT_ENGINE_AWAKE = "OnEngineAwake";
        public const string EVENT_ENGINE_START = "OnEngineStart";
        public const string EVENT_ENGINE_UPDATE = "OnEngineUpdate";
        public const string EVENT_ENGINE_LATE_UPDATE = "OnEngineLateUpdate";
        public const string EVENT_ENGINE_DESTROY = "OnEngineDestroy";

        /// <summary>
        /// Target screen size set in the inspector; its height drives the UI camera's orthographic
        /// size in SetupUICamera.
        /// </summary>
        [SerializeField]
        Vector2 m_screenSize = Vector2.zero;
        public Vector2 screenSize { get { return m_screenSize; } }

        void Awake()
        {
            // Clears registrations left from earlier runs, including the editor-time ones made in
            // OnValidate, so each type maps to this engine's lambdas.
            Container.RemoveAll();
            SetupModules();

            // Sent after SetupModules, so receivers of OnEngineAwake can already resolve services
            // from the Container.
            SendMessage(EVENT_ENGINE_AWAKE, SendMessageOptions.DontRequireReceiver);
        }

        IEnumerator Start()
        {
            if (Application.isPlaying)
            {
                // FindObjectsOfType returns only active objects by default, so this deactivates
                // each View that is active when Start runs.
                foreach (var view in FindObjectsOfType<View>().ToList())
                {
                    view.gameObject.SetActive(false);
                }

                SendMessage(EVENT_ENGINE_START, SendMessageOptions.DontRequireReceiver);

                // The check runs after OnEngineStart is sent, so BootstrapAction is used only when
                // the dispatcher reports no reservation at that point.
                if (!dispatcher.reserved)
                {
                    dispatcher.MoveAction<Brirezo.Views.BootstrapAction>();
                }
            }
            yield break;
        }

        void Update()
        {
            if (!Application.isPlaying) return;

            // StartCoroutine runs InternalError up to its first yield at once, so error.Clear()
            // has already been called before OnEngineUpdate goes out this frame.
            if (error.isError)
            {
                StartCoroutine(InternalError());
            }

            SendMessage(EVENT_ENGINE_UPDATE, SendMessageOptions.DontRequireReceiver);
        }

        void LateUpdate()
        {
            if (!Application.isPlaying) return;
            SendMessage(EVENT_ENGINE_LATE_UPDATE, SendMessageOptions.DontRequireReceiver);
        }

        IEnumerator InternalError()
        {
            // Only the first entry returned by Clear is used; FirstOrDefault yields null when
            // Clear returns nothing.
            var messageData = error.Clear().FirstOrDefault();
            
            // エンジン停止
            Container.Get<Engine>().interactable = false;
            // ディスパッチャー停止
            Container.Get<Dispatcher>().Terminate();
            // Each yield return null moves the next teardown step to the following frame; eleven
            // such yields come before input is turned back on.
            yield return null;

            // 固定モーダルを閉じる
            Container.Get<ModalService>().CloseTutorial();
            yield return null;
            Container.Get<ModalService>().CloseLoading(true);
            yield return null;

            // RPCの終了処理
            Container.Get<RpcService>().Terminate();
            yield return null;

            // アセット読み込みの終了処理
            Container.Get<AssetLoadService>().Terminate();
            yield return null;
            Container.Get<SpriteCacheService>().RemoveAll(true);
            yield return null;

            // Httpの終了処理
            Container.Get<HttpRequester>().Terminate();
            yield return null;

            // サウンド解放
            Container.Get<SoundLoader>().RemoveAll();
            yield return null;

            // スプライトキャッシュの削除
            Container.Get<SpriteCacheService>().RemoveAll(true);
            yield return null;

            // ユーザー情報の削除
            Container.Get<UserService>().Logout();
            yield return null;

            // エラー時の遷移とアラートメッセージ
            System.Action onConfirmed = () =>
            {
				// Runs when the alert is confirmed: with no action in the error data navigation
				// goes to BootstrapAction, otherwise to the action carried by the error.
				if (messageData.action == null)
				{
					Container.Get<Dispatcher>().MoveAction<Brirezo.Views.BootstrapAction>();
				}
				else
				{
					Container.Get<Dispatcher>().MoveAction(messageData.action);
				}
            };

            Container.Get<ModalService>().OpenAlert(messageData.caption, messageData.message, onConfirmed, true);
            yield return null;

            // エンジン稼働
            Container.Get<Engine>().interactable = true;
            // Input comes back one frame after the alert opens, and timeScale is reset to 1 so
            // game time runs at normal speed even if it was scaled when the error hit.
            Time.timeScale = 1f;
        }

        private void SetupEngine()
        {
            // FindObjectOfType sits inside the lambda, so the lookup happens whenever the
            // Container invokes it, not at registration.
            Container.Set<Engine>(() => FindObjectOfType<Engine>());
        }

        private void SetupDispatcher()
        {
            Container.Set<Dispatcher>(() => FindObjectOfType<Dispatcher>());
        }

        private void SetupUICamera()
        {
            // Besides finding the camera, the lambda forces it orthographic with half of
            // m_screenSize.y as size, since Unity's orthographicSize is half the view height; a y
            // of 1136 gives 568, showing 1136 world units vertically. A missing UICamera comes
            // back as null.
            Container.Set<UICamera>(() =>
            {
                var camera = FindObjectOfType<UICamera>();

                if (null != camera)
                {
                    camera.GetComponent<Camera>().orthographic = true;
                    camera.GetComponent<Camera>().orthographicSize = m_screenSize.y * 0.5f;
                }

                return camera;
            });
        }

        private void SetupEventSystem()
        {
            Container.Set<EventSystem>(() => FindObjectOfType<EventSystem>());
        }

        private void SetupModules()
        {
            SetupEngine();
            SetupDispatcher();
            SetupUICamera();
            SetupEventSystem();
            SetupServices();
            SetupHttp();
            SetupAssetLoader();
            SetupSound();
        }

        private void OnDestroy()
        {
            SendMessage(EVENT_ENGINE_DESTROY, SendMessageOptions.DontRequireReceiver);
        }

        private void OnValidate()
        {
            // Unity calls OnValidate in the editor when the script loads or an inspector value
            // changes; outside play mode this rebuilds the registrations so editor-time code can
            // resolve services, while in play mode Awake does that.
            if (Application.isPlaying) return;
            Container.RemoveAll();
            SetupModules();
        }

        private void SetupHttp()
        {
            Container.Set<HttpRequester>(() =>
            {
                return FindObjectOfType<HttpRequester>();
            });
        }

        private void SetupSound()
        {
            Container.Set<SoundLoader>(() =>
            {
                return FindObjectOfType<SoundLoader>();
            });
        }

        void SetupAssetLoader()
        {
            Container.Set<AssetLoadService>(() => FindObjectOfType<AssetLoadService>());
            Container.Set<ParallelLoadService>(() => FindObjectOfType<ParallelLoadService>());
        }

        void SetupLogger()
        {
            Container.Set<Logger>(() => new Logger());
        }

        void SetupServices()
        {
            // ConfigService comes from its own static instance; MasterService, SoundService,
            // StorageService, UserSettingsService and TutorialService are built with new, and the
            // rest are looked up as scene components.
            Container.Set<ConfigService>(() => { return ConfigService.instance; });
            Container.Set<RpcService>(() => { return FindObjectOfType<RpcService>(); });
            Container.Set<UserService>(() => { return FindObjectOfType<UserService>(); });
            Container.Set<MasterService>(() => { return new MasterService(); });
            Container.Set<SoundService>(() => { return new SoundService(); });
            Container.Set<StorageService>(() => { return new StorageService(); });
            Container.Set<UserSettingsService>(() => { return new UserSettingsService(); });

            Container.Set<ModalService>(() => { return FindObjectOfType<ModalService>(); });
            Container.Set<RenderService>(() => { return FindObjectOfType<RenderService>(); });
            Container.Set<InspectionService>(() => { return FindObjectOfType<InspectionService>(); });
            Container.Set<TutorialService>(() => { return new TutorialService(); });

            // Registered as TorvatraService but built from the TorvatraServiceProvider component via
            // Initialize.
            Container.Set<TorvatraService>(() => { return FindObjectOfType<TorvatraServiceProvider>().Initialize(); });
            Container.Set<MagicShopService>(() => { return FindObjectOfType<MagicShopService>(); });
            Container.Set<WebViewService>(() => { return FindObjectOfType<WebViewService>(); });
            Container.Set<ErrorService>(() => { return FindObjectOfType<ErrorService>(); });
            Container.Set<SpriteCacheService>(() => { return FindObjectOfType<SpriteCacheService>(); });

            Container.Set<MetapsService>(() => { return FindObjectOfType<MetapsService>(); });
            Container.Set<AdjustService>(() => { return FindObjectOfType<AdjustService>(); });

            // Each invocation of this lambda creates a new child GameObject under the engine and
            // adds the component to it; passing false to SetParent keeps the new object's local
            // transform as created.
            Container.Set<PurchaseService>(() =>
            {
                var gameObj = new GameObject("PurchaseService");
                gameObj.transform.SetParent(transform, false);
                return gameObj.AddComponent<PurchaseService>();
            });
        }

        /// <summary>
        /// Input is gated through the EventSystem: the getter reports whether it is active and
        /// enabled, and the setter switches its whole GameObject, which InternalError uses to block
        /// input during teardown.
        /// </summary>
        public bool interactable
        {
            get { return Container.Get<EventSystem>().isActiveAndEnabled; }
            set { Container.Get<EventSystem>().gameObject.SetActive(value); }
        }

        /// <summary>
        /// These accessors hold no reference of their own and resolve from the Container on every
        /// read, so they return whatever the current registration yields.
        /// </summary>
        public Dispatcher dispatcher
        {
            get { return Container.Get<Dispatcher>(); }
        }

        public ConfigService config
        {
            get { return Container.Get<ConfigService>(); }
        }

        public RpcService rpc
        {
            get { return Container.Get<RpcService>(); }
        }

        public UserService user
        {
            get { return Container.Get<UserService>(); }
        }

        public UserSettingsService userSettings
        {
            get { return Container.Get<UserSettingsService>(); }
        }

        public MasterService master
        {
            get { return Container.Get<MasterService>(); }
        }

        public SoundService sound
        {
            get { return Container.Get<SoundService>(); }
        }

        public ErrorService error
        {
            get { return Container.Get<ErrorService>(); }
        }

        public SpriteCacheService spriteCache
        {
            get { return Container.Get<SpriteCacheService>(); }
        }
    }
}
