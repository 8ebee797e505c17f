/*
 * Runs screen changes between Controller prefabs. Move, Interrupt or SetNextContext stores a
 * pending LoadContext, and OnEngineUpdate starts the Dispatch coroutine for it once no load is
 * running and DispatchBegin agrees. m_controllers is used as a stack, with the top screen last. A
 * move loads the new controller, removes every old one, then adds the new one. An interrupt stacks
 * the new controller on top of the current one, which RemoveTopController later pops. An optional
 * transition view is loaded before the load and destroyed after it, and user input is blocked by
 * disabling the EventSystem for the whole coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Or.DI;

namespace MimeTia
{
    /// <summary>
    /// 画面遷移を行う
    /// </summary>
    public abstract class Dispatcher : MonoBehaviour
    {
        // 表示順
        // engine
        //  - controller
        //      - view
        //      - view-action

        /// <summary>
        /// 画面遷移イベントの情報
        /// </summary>
        public class EventData
        {
            /// <summary>
            /// 現在の画面のControllerの名前
            /// </summary>
            public string          prevControllerName;

            /// <summary>
            /// 次の画面のControllerの名前
            /// </summary>
            public string          nextControllerName;

            /// <summary>
            /// 次の画面のControllerに渡す引数
            /// </summary>
            public ControllerArgs  nextControllerArgs;
        }

        /// <summary>
        /// Controllerの追加
        /// </summary>
        public const string EVENT_CONTROLLER_ADD = "OnControllerAdd";

        /// <summary>
        /// Controllerの削除
        /// </summary>
        public const string EVENT_CONTROLLER_REMOVE = "OnControllerRemove";

        /// <summary>
        /// Controllerの変更開始
        /// </summary>
        public const string EVENT_CONTROLLER_MOVE = "OnControllerMove";

        /// <summary>
        /// Controllerの変更後
        /// </summary>
        public const string EVENT_CONTROLLER_MOVED = "OnControllerMoved";

        /// <summary>
        /// Controllerのロード開始
        /// </summary>
        public const string EVENT_CONTROLLER_LOAD_START = "OnControllerLoadStart";

        /// <summary>
        /// Controllerのアクティブ化
        /// </summary>
        public const string EVENT_CONTROLLER_ACTIVATE = "OnControllerActivate";

        /// <summary>
        /// Controllerの非アクティブ化
        /// </summary>
        public const string EVENT_CONTROLLER_DEACTIVATE = "OnControllerDeactivate";

        /// <summary>
        /// 遷移方法
        /// </summary>
        public enum DispatchType
        {
            /// <summary>
            /// Only transition view loads use NONE; Dispatch runs neither of its branches for this
            /// type, so a request carrying it would only toggle the EventSystem and call
            /// DispatchEnd.
            /// </summary>
            NONE = 0,
            MOVE,
            INTERRUPT,
        }

        // 現在のController
        protected List<Controller>  m_controllers = new List<Controller>();

        // 遷移時の演出
        [SerializeField]
        protected TransitionSet     m_moveTransition;

        /// <summary>
        /// Used by DispatchInterrupt, while m_moveTransition is used by DispatchMove; leaving the
        /// name empty skips the effect in StartTransition.
        /// </summary>
        [SerializeField]
        protected TransitionSet     m_interruptTransition;

        // ControllerのPrefabを格納するゲームオブジェクト
        protected GameObject        m_container;

        // 遷移先の情報
        protected LoadContext       m_nextContext;

        // 遷移演出用のController
        protected LoadContext       m_transition;

        // ロード中
        protected bool              m_isLoading;

        /// <summary>
        /// 遷移の準備
        /// </summary>
        protected abstract bool DispatchBegin();

        /// <summary>
        /// 遷移の後始末
        /// </summary>
        protected abstract void DispatchEnd();

        /// <summary>
        /// 画面遷移用のContext(Load時に作る情報)
        /// </summary>
        protected class LoadContext
        {
            // Controller名
            public string                 name;

            // Controllerの引数
            public ControllerArgs         args;

            // 遷移タイプ
            public DispatchType           type;

            // Controllerのロード用のRequest
            public Engine.LoadRequest     request;

            // Controller
            public Controller             instance;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public LoadContext(string name, ControllerArgs args, DispatchType type)
            {
                this.name       = name;
                this.args       = args;
                this.type       = type;

                // The path is left null, so the load delegate set on the Engine receives only the
                // controller name to find the prefab.
                this.request    = new Engine.LoadRequest(name, null);
            }
        }

        /// <summary>
        /// 遷移時の演出用
        /// </summary>
        [System.Serializable]
        protected class TransitionSet
        {
            // 演出View名
            public string               name;

            // Viewの引数
            public ControllerArgs       args;
        }

        protected Dispatcher()
        {
            
        }

        /// <summary>
        /// 開始時に呼ばれる
        /// </summary>
        protected virtual void Awake()
        {
            // The container is created at the scene root; InternalLoad and InternalAdd parent
            // every loaded controller and transition view under it, so it decides their sibling
            // order.
            m_container = new GameObject("Controllers");
            // Puts the dispatcher's own object after its siblings.
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// 画面遷移をする(今の画面はメモリから消える)
        /// </summary>
        public void Move(string nextName, ControllerArgs nextArgs = null)
        {
            // Unlike SetNextContext, this replaces any pending request directly without checking
            // the name, so the last call before the next OnEngineUpdate wins.
            m_nextContext = new LoadContext(nextName, nextArgs, DispatchType.MOVE);
        }

        /// <summary>
        /// 画面遷移をする(今の画面はメモリから消えない)
        /// </summary>
        public void Interrupt(string nextName, ControllerArgs nextArgs = null)
        {
            // Same as Move, but tagged INTERRUPT so the current controllers are kept under the new
            // one.
            m_nextContext = new LoadContext(nextName, nextArgs, DispatchType.INTERRUPT);
        }

        /// <summary>
        /// Interruptで開いた画面を削除する
        /// </summary>
        public void RemoveTopController()
        {
            // 現在のControllerを削除
            Controller current = m_controllers.LastOrDefault();
            // An empty stack is skipped; otherwise the top controller gets the remove event, loses
            // its views and is destroyed.
            if(null != current)
            {
                InternalRemove(current);
            }

            // 次のControllerを有効化
            Controller next = m_controllers.LastOrDefault();
            // The newly exposed top controller is told it is active again, which pairs with the
            // deactivate event sent by DispatchInterrupt; with nothing left no event is sent.
            if(null != next)
            {
                next.SendMessage(EVENT_CONTROLLER_ACTIVATE, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// 移動先を設定する
        /// </summary>
        protected void SetNextContext(string nextName, ControllerArgs nextArgs, DispatchType type)
        {
            // ロード中・変更中はエラー
            if(m_isLoading && m_nextContext != null)
            {
                // DispatchMove and DispatchInterrupt clear m_nextContext when loading starts, so
                // the first request during a load is accepted and only a second one throws here.
                throw new System.Exception("既に移動先の読み込みが開始されています");
            }

            // 遷移先が無い
            if(string.IsNullOrEmpty(nextName))
            {
                // Null and empty names are both rejected before any context is made.
                throw new System.Exception("移動先の指定がありません");
            }

            // controller名を元に次に行くcontrollerを決定
            m_nextContext = new LoadContext(nextName, nextArgs, type);
        }

        /// <summary>
        /// 更新時に呼ばれる
        /// </summary>
        protected virtual void OnEngineUpdate()
        {
            // 移動先が設定されていない
            if(null == m_nextContext)
            {
                // No request is pending.
                return;
            }

            // ロード中
            if(m_isLoading)
            {
                // A request made during a load stays pending and is picked up on a later update,
                // after m_isLoading is cleared.
                return;
            }

            // 遷移開始
            if(!DispatchBegin())
            {
                // A refused request is dropped, not retried.
                m_nextContext = null;
                return;
            }

            // 遷移開始
            StartCoroutine(Dispatch());
        }

        /// <summary>
        /// 遷移処理
        /// </summary>
        protected IEnumerator Dispatch()
        {
            // EventSystemを操作不可にする
            EventSystem eventSystem = Container.Get<EventSystem>();
            // The EventSystem is looked up lazily through the Container; disabling its GameObject
            // blocks UI input until both branches below have finished.
            eventSystem.gameObject.SetActive(false);

            // 遷移
            if(m_nextContext.type == DispatchType.MOVE)
            {
                // Waits for the whole move, including both transition effects, before input is
                // re-enabled.
                yield return StartCoroutine(DispatchMove());
            }
            else if(m_nextContext.type == DispatchType.INTERRUPT)
            {
                yield return StartCoroutine(DispatchInterrupt());
            }

            // EventSystemを操作可能にする
            eventSystem.gameObject.SetActive(true);

            // 遷移終了
            DispatchEnd();
        }

        /// <summary>
        /// 遷移処理
        /// </summary>
        protected IEnumerator DispatchMove()
        {
            // The context is taken out of the field before loading so the check after InternalLoad
            // can tell whether a new request arrived meanwhile.
            LoadContext next = m_nextContext;
            m_nextContext = null;
            // Set to true before the first yield, so OnEngineUpdate will not start a second
            // dispatch while this one runs.
            m_isLoading = true;

            // 全画面にControllerの変更が始まることを告げる
            foreach(var i in m_controllers)
            {
                // Every stacked controller is told a move is starting, not only the top one.
                i.SendMessage(EVENT_CONTROLLER_MOVE, SendMessageOptions.DontRequireReceiver);
            }

            // 画面遷移開始演出
            yield return StartCoroutine(StartTransition(m_moveTransition));

            // 次のControllerをロード
            yield return StartCoroutine(InternalLoad(next));

            // ロード中に遷移先が変更されていないか確認
            if(null != m_nextContext)
            {
                // 移動以外は無効
                if(m_nextContext.type != DispatchType.MOVE)
                {
                    // A pending INTERRUPT here throws; a pending MOVE instead discards the freshly
                    // loaded controller, leaves the old screens and the start transition in place,
                    // and lets the next update dispatch the newer move. That run's StartTransition
                    // is skipped because m_transition is still set, and its EndTransition then
                    // removes the view.
                    throw new System.Exception("画面遷移中に不正な切り替えが発生しました");
                }

                // 読み込んだControllerを破棄
                InternalRemove(next.instance);

                // ロード終了
                m_isLoading = false;

                // 変更後の移動先は次の更新で処理する
                yield break;
            }

            // ControllerをGameObjectツリーから取り除く
            Controller[] remove = m_controllers.ToArray();
            // Iterates a copy because InternalRemove removes each controller from m_controllers.
            foreach(var i in remove)
            {
                InternalRemove(i);
            }

            // ControllerをGameObjectツリーに重ねる
            InternalAdd(next.instance);

            // 画面遷移終了演出
            yield return StartCoroutine(EndTransition());

            // ロード終了
            m_isLoading = false;

            // Controllerの変更を行った
            next.instance.SendMessage(EVENT_CONTROLLER_MOVED, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 遷移処理
        /// </summary>
        protected IEnumerator DispatchInterrupt()
        {
            // As in DispatchMove, clearing the field lets a request made during loading be
            // detected below.
            LoadContext next = m_nextContext;
            m_nextContext = null;
            m_isLoading = true;

            // Controllerの非アクティブ化を通知
            Controller current = m_controllers.Last();
            // Needs at least one controller already on the stack; Last throws
            // InvalidOperationException on an empty list.
            current.SendMessage(EVENT_CONTROLLER_DEACTIVATE, SendMessageOptions.DontRequireReceiver);

            // 画面遷移開始演出
            yield return StartCoroutine(StartTransition(m_interruptTransition));

            // 次のControllerをロード
            yield return StartCoroutine(InternalLoad(next));

            // ロード中に遷移先が変更されていないか確認
            if(null != m_nextContext)
            {
                // Any request made while an interrupt loads is refused, whatever its type.
                throw new System.Exception("画面遷移中に不正な切り替えが発生しました");
            }

            // ControllerをGameObjectツリーに重ねる
            InternalAdd(next.instance);

            // 画面遷移終了演出
            yield return StartCoroutine(EndTransition());

            // ロード終了
            m_isLoading = false;

            // Controllerの変更を行った
            next.instance.SendMessage(EVENT_CONTROLLER_MOVED, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 画面遷移時の演出開始
        /// </summary>
        protected IEnumerator StartTransition(TransitionSet transition)
        {
            // 演出が無い
            if(null == transition || string.IsNullOrEmpty(transition.name))
            {
                // With no transition configured the coroutine ends at once and EndTransition later
                // finds m_transition null.
                yield break;
            }

            // 演出ロード中
            if(null != m_transition)
            {
                // A transition view left from an earlier dispatch is reused as it is rather than
                // loading a second one.
                yield break;
            }

            // 演出用View作成
            m_transition = new LoadContext(transition.name, transition.args, DispatchType.NONE);

            // 演出用Viewロード
            yield return StartCoroutine(InternalLoad(m_transition));

            // ITransitionの実装があれば動かす
            if(m_transition.instance is ITransition)
            {
                // The transition view is a Controller; if it also implements ITransition, its
                // entry animation is awaited before the next controller starts loading.
                ITransition transitionInterface = (m_transition.instance as ITransition);
                yield return StartCoroutine(transitionInterface.OnTransitionAdd());
            }
        }

        /// <summary>
        /// 画面遷移時の演出終了
        /// </summary>
        protected IEnumerator EndTransition()
        {
            // 演出が無い
            if(null == m_transition)
            {
                // Nothing was loaded by StartTransition.
                yield break;
            }

            // ITransitionの実装があれば動かす
            if(m_transition.instance is ITransition)
            {
                // The exit animation is awaited before the view is destroyed.
                ITransition transitionInterface = (m_transition.instance as ITransition);
                yield return StartCoroutine(transitionInterface.OnTransitionRemove());
            }

            // Viewの破棄
            Destroy(m_transition.instance.gameObject);

            // 演出完了
            m_transition = null;
        }

        /// <summary>
        /// Controllerのロード
        /// </summary>
        protected IEnumerator InternalLoad(LoadContext context)
        {
            // 次のControllerの名前が登録されていない
            if(null == context || string.IsNullOrEmpty(context.name))
            {
                // A missing context or name loads nothing and leaves instance null.
                yield break;
            }

            // Engine取得
            Engine engine = Container.Get<Engine>();

            // Controllerをロード
            IProgress progress = engine.LoadController(context.request, delegate(string controllerName, GameObject controllerPrefab)
            {
                // ロードしたControllerをインスタンス化
                if(null != controllerPrefab)
                {
                    // The callback may report a null prefab, or a prefab without a Controller;
                    // either way instance stays null and the check after loading throws.
                    context.instance = GameObject.Instantiate(controllerPrefab).GetComponent<Controller>();
                }
            });

            // ロード待ち
            while(!progress.isDone)
            {
                // Polls the IProgress from the Engine's load delegate once per frame until it
                // reports done.
                yield return null;
            }

            // Controllerのプレハブが見つからない
            if(null == context.instance)
            {
                // The name is included so the missing prefab can be identified.
                throw new System.Exception("Controllerが見つかりません: "+context.name);
            }

            // 可視化
            context.instance.gameObject.SetActive(true);

            // 名前設定
            context.instance.transform.name = context.name;

            // 位置調整
            context.instance.transform.position = Vector3.zero;
            // Parenting under the container and moving to the last sibling places the new
            // controller after every screen already loaded.
            context.instance.transform.SetParent(m_container.transform);
            context.instance.transform.SetAsLastSibling();

            // ソート用
            Or.Display.SortingElement controllerSortingElement = context.instance.GetComponent<Or.Display.SortingElement>();
            if(null == controllerSortingElement)
            {
                // Every controller and transition view is given a SortingElement if its prefab
                // lacks one.
                context.instance.gameObject.AddComponent<Or.Display.SortingElement>();
            }

            // Event情報作成
            EventData eventData = new EventData();
            // The previous name comes from the stack top at load time; for a move this is the
            // outgoing screen, because old controllers are only removed after loading.
            Controller prevController = m_controllers.LastOrDefault();
            eventData.nextControllerName = context.name;
            eventData.nextControllerArgs = context.args;
            if(null != prevController)
            {
                eventData.prevControllerName = prevController.name;
            }

            // Controllerに次の画面情報を渡す
            context.instance.SendMessage(EVENT_CONTROLLER_LOAD_START, eventData, SendMessageOptions.DontRequireReceiver);

            // Controllerの非同期処理待ち
            while(!context.instance.isLoaded)
            {
                // Also waits for the controller's own loading, started by the load-start event, to
                // set isLoaded; this wait has no timeout.
                yield return null;
            }
        }

        /// <summary>
        /// GameObjectツリー上に追加
        /// </summary>
        protected void InternalAdd(Controller controller)
        {
            // 既に追加されている
            if(m_controllers.Contains(controller))
            {
                // A controller already on the stack is not parented, signalled or added a second
                // time.
                return;
            }

            // 設定変更
            controller.transform.SetParent(m_container.transform);
            // Keeps the most recently added controller last among the container's children.
            controller.transform.SetAsLastSibling();

            // Controllerを有効化
            controller.SendMessage(EVENT_CONTROLLER_ADD, SendMessageOptions.DontRequireReceiver);

            // Controllerを追加
            m_controllers.Add(controller);
        }

        /// <summary>
        /// GameObjectツリー上から削除
        /// </summary>
        protected void InternalRemove(Controller controller)
        {
            // Controllerを無効化
            if(m_controllers.Contains(controller))
            {
                // Only registered controllers get the remove event; a controller that was loaded
                // but never added, as in a discarded move, is still cleaned up and destroyed
                // below.
                controller.SendMessage(EVENT_CONTROLLER_REMOVE, SendMessageOptions.DontRequireReceiver);
            }

            // 関連Viewを削除
            controller.RemoveViews();

            // Controllerを削除
            m_controllers.Remove(controller);

            // Controllerを破棄
            Destroy(controller.gameObject);
        }
    }
}
