/*
 * Manages every screen view under one container object: a move replaces all views, while an add
 * stacks a view on top of the current ones. MoveView and its wrappers only record a pending
 * context. OnEngineUpdate later starts InternalMoveView, which plays a transition, removes the old
 * views, shuts down service state, refreshes event looks and menu badges, and preloads bundles. It
 * then loads and shows the new view through InternalLoadView and InternalAddView. AddView runs
 * that load at once as a coroutine and tracks the unfinished contexts in m_addContexts. Badge
 * counts and magic-shop campaign data are fetched by RPC and cached in fields and getters.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using MimeTia;
using Or.DI;
using Or.Net;
using Or.Serialization;
using UnityEngine;

#endregion

namespace Brirezo.Core
{
    /// <summary>
    /// OnEngineStart must run before any member that uses m_viewContainer, because the container
    /// object is only created there.
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        public delegate void OnAddedViewDelegate(View view);

        public delegate void OnRemovedViewDelegate();

        /// <summary>
        /// These strings are method names delivered by Unity's SendMessage and BroadcastMessage, so
        /// a receiving component must declare a method with exactly this name. Every send uses
        /// DontRequireReceiver, so objects without such a method are skipped silently.
        /// </summary>
        public const string EVENT_VIEW_LOADING = "OnViewLoading";
        public const string EVENT_VIEW_ADD = "OnViewAdd";
        public const string EVENT_VIEW_REMOVE = "OnViewRemove";
        public const string EVENT_VIEW_MOVE = "OnViewMove";
        public const string EVENT_VIEW_MOVED = "OnViewMoved";
        /// <summary>
        /// Used both as the name of the container object and as the folder prefix that
        /// GetBundlePath adds to bundle paths.
        /// </summary>
        private const string VIEW_BASE_DIR = "Views";
        /// <summary>
        /// Prefix for resolving action class names with Type.GetType. Without an assembly-qualified
        /// name, that call only searches the calling assembly and mscorlib.
        /// </summary>
        private const string ACTION_NAMESPACE = "Brirezo.Views";

        /// <summary>
        /// Every move loads these bundles in parallel through InternalPreloadBundles.
        /// </summary>
        [SerializeField]
        private string[] m_preloadBundles; //プレリロードするファイル

        /// <summary>
        /// Holds AddView contexts whose load has not ended yet. AddView rejects a duplicate view
        /// name against this list, and CloseLoadingOnFailure polls it to see when a load has ended.
        /// </summary>
        private readonly List<LoadViewContext> m_addContexts = new List<LoadViewContext>();
        private GameObject m_viewContainer;
        private TransitionEffect m_transitionEffect;

        /// <summary>
        /// True while InternalMoveView runs. m_moveContext holds a requested move that has not been
        /// picked up yet.
        /// </summary>
        private bool m_isMoving;
        private LoadViewContext m_moveContext;

        /// <summary>
        /// The earliest time the index may be downloaded again. It starts at DateTime.MinValue, so
        /// the first move after login always downloads it.
        /// </summary>
        private DateTime m_previousGotIndexTime;

        //リリース時にイベントIDに合ったPrologueセッティング
        private bool m_Event17022401_isPrologueViewed = false;
        /// <summary>
        /// A page greater than zero is saved by RPC during the next move and then reset to zero.
        /// </summary>
        private int m_Event17022401_page = 0;


        //前回のイベント見た目の情報
        public JsonCollection m_eventLooks; //Response取得

        /// <summary>
        /// Keeps the last mypage BGM replacement across moves. It is only overwritten when a "bgm"
        /// row with a replacement_name is found.
        /// </summary>
        private string m_eventLooks_MypageBGM = string.Empty;

        /// <summary>
        /// MenuUpdate resets these badge values on every move and fetches them again only for
        /// certain target views.
        /// </summary>
        public int m_MailCount;
        public int m_MissionCount;
        public bool m_canGachaFree;
        public bool m_itemShopHasNew;
        public bool reserved
        {
            // True from a MoveView call until InternalMoveView takes the context, which it clears
            // in its first step.
            get { return null != m_moveContext; }
        }

        //マジックショップ
        private JsonDictionary m_MagicShopCampaign;
        private bool m_MagicShopCampaignIsBadge;
        private JsonDictionary m_MagicShopCampaignCampainData;

        /// <summary>
        /// Stops every coroutine on this component, including a running move, adds and loading
        /// watchers, and drops all pending state. It then removes each View under the container,
        /// including inactive ones, and afterwards every active View in the scene. Each removal has
        /// its own try block, so one failing view does not stop the removal of the rest.
        /// </summary>
        public void Terminate()
        {
            StopAllCoroutines();
            m_isMoving = false;
            m_moveContext = null;
            m_addContexts.Clear();

            foreach (var i in m_viewContainer.GetComponentsInChildren<View>(true))
            {
                try
                {
                    InternalRemoveView(i);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }

            foreach (var i in FindObjectsOfType<View>())
            {
                try
                {
                    InternalRemoveView(i);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
        }

        void Log(Exception e)
        {
        }

        public void BroadcastEvent(string eventName)
        {
            // Reaches components on the container and on all its descendants, so every loaded view
            // can receive the event.
            m_viewContainer.BroadcastMessage(eventName, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastEvent(string eventName, object parameter)
        {
            m_viewContainer.BroadcastMessage(eventName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        private void OnEngineStart()
        {
            // Creates a new root object named "Views", which becomes the parent of every loaded
            // view and of the transition effect.
            m_viewContainer = new GameObject(VIEW_BASE_DIR);
        }

        protected void OnEngineUpdate()
        {
            // A move starts only when one is pending and none is running. StartCoroutine runs
            // InternalMoveView up to its first yield at once, so m_isMoving is already true before
            // the next frame's check.
            if (m_moveContext == null) return;
            if (m_isMoving) return;
            StartCoroutine(InternalMoveView());
        }

        /// <summary>
        /// Reads the generic arguments of the action's direct base type and returns the name of the
        /// last one. For example, an action deriving from Base&lt;A, MypageView&gt; maps to
        /// "MypageView". An action whose direct base type is not generic throws, even if a type
        /// further up the hierarchy is generic.
        /// </summary>
        private string ActionTypeToViewName(Type actionType)
        {
            if (!actionType.BaseType.IsGenericType) throw new Exception("Viewの指定がありません: " + actionType.Name);
            var genericTypeArguments = actionType.BaseType.GetGenericArguments();
            return genericTypeArguments.Last().Name;
        }

        private void InternalRemoveView(View view)
        {
            if (null == view) return;
            // The remove event is sent before Destroy so that handlers still run on a live object.
            // Unity destroys the object only at the end of the frame.
            view.BroadcastMessage(EVENT_VIEW_REMOVE, SendMessageOptions.DontRequireReceiver);
            Destroy(view.gameObject);
        }

        /// <summary>
        /// Splits a path on '/'. The first segment names the bundle under VIEW_BASE_DIR and the
        /// rest is the view name. For example, "Shop/Item/List" gives bundle segment "Shop" and
        /// view name "Item/List". A single segment such as "Mypage" serves as both.
        /// </summary>
        private void GetBundlePath(string viewPath, ref string bundlePath, ref string viewName)
        {
            var path = viewPath.Split('/');
            var first = path.FirstOrDefault();
            viewName = string.Join("/", path.Skip(1).ToArray());
            if (string.IsNullOrEmpty(viewName)) viewName = first;
            bundlePath = PathHelper.Combine(VIEW_BASE_DIR, first);
        }

        //先読みを行う
        private IEnumerator InternalPreloadBundles()
        {
            // All bundle loads are queued first, and the single wait below lets them run together.
            var r = new ParallelRequest();
            foreach (var item in m_preloadBundles)
            {
                r.LoadBundleAsync(item);
            }

            yield return r.RequestWait();
        }

        private IEnumerator InternalLoadView(LoadViewContext c)
        {
            var config = Container.Get<ConfigService>();
            // On the Google Play platform, the view and action names both get a "_Google" suffix
            // when a matching "_Google" action class exists. The context is changed in place, so
            // later steps and error messages use the suffixed names.
            if (config.general.SERVICE_PLATFORM == ServicePlatform.GOOGLEPLAY)
            {
                var googlePlayType = Type.GetType(string.Format("{0}.{1}_Google", ACTION_NAMESPACE, c.actionName));
                if (googlePlayType != null)
                {
                    c.viewName = string.Format("{0}_Google", c.viewName);
                    c.actionName = string.Format("{0}_Google", c.actionName);
                }
            }
            
            var r = new ParallelRequest();
            View view = null;
            Action action = null;
            // view stays null if the loaded object has no View component, and then the check below
            // throws. For a move context, the Remove call does nothing because only AddView puts
            // contexts in m_addContexts.
            r.LoadView(c.viewName, (p, v) => { view = v.GetComponent<View>(); });
            yield return r.RequestWait();
            if (null == view)
            {
                m_addContexts.Remove(c);
                throw new Exception("Viewの読み込みに失敗しました: " + c.viewName);
            }
            // The object is activated but hidden, so it is in the hierarchy while its action
            // loads. It is placed last among the container's children, after any views already
            // there.
            view.gameObject.SetActive(true);
            view.Hide(true);
            view.transform.SetParent(m_viewContainer.transform);
            view.transform.localPosition = Vector3.zero;
            view.transform.localScale = Vector3.one;
            view.transform.SetAsLastSibling();

            if (!string.IsNullOrEmpty(c.actionName))
            {
                var actionName = string.Format("{0}.{1}", ACTION_NAMESPACE, c.actionName);
                var actionType = Type.GetType(actionName);
                // The result is null when the added component is not an Action. In that case the
                // loading event and the wait are skipped.
                action = view.gameObject.AddComponent(actionType) as Action;
            }

            if (null != action)
            {
                var eventData = new ViewLoadEvent(c.actionArgs);
                // The view stays hidden until the action sets isLoaded. The loop checks once per
                // frame and has no time limit.
                action.SendMessage(EVENT_VIEW_LOADING, eventData, SendMessageOptions.DontRequireReceiver);
                while (!action.isLoaded) yield return null;
            }

            view.Hide(false);
            c.instance = view;
        }

        private IEnumerator InternalAddView(LoadViewContext c)
        {
            // A context that already holds a loaded instance, as in a move, is not loaded a second
            // time.
            if (null == c.instance)
            {
                yield return StartCoroutine(InternalLoadView(c));
            }

            // Checked again in case the load ended without setting an instance.
            if (null == c.instance)
            {
                m_addContexts.Remove(c);
                throw new Exception("Viewの読み込みに失敗しました: " + c.viewName);
            }

            // The context leaves m_addContexts only when its load ends, so the same view name
            // stays blocked from being added twice while it loads.
            m_addContexts.Remove(c);

            c.instance.BroadcastMessage(EVENT_VIEW_ADD, SendMessageOptions.DontRequireReceiver);

            if (null != c.onAddedAction)
            {
                // The callback receives the Action component on the view's root object, where
                // InternalLoadView added it. It is null if no action was added.
                c.onAddedAction(c.instance.GetComponent<Action>());
            }

            // These are set only on success. progress stays at zero while the load runs.
            c.isDone = true;
            c.progress = 1.0f;
        }

        private IEnumerator InternalMoveView()
        {
            // All views, inactive ones included, are collected before anything changes, so the new
            // view is never part of this removal.
            var views = m_viewContainer.GetComponentsInChildren<View>(true);
            var c = m_moveContext;

            var assets = Container.Get<AssetLoadService>();

            // The pending context is cleared first, so that a MoveView call made during this move
            // can be detected after the load below.
            m_moveContext = null;
            m_isMoving = true;

            foreach (var i in views)
                i.BroadcastMessage(EVENT_VIEW_MOVE, SendMessageOptions.DontRequireReceiver);

            // The effect is created, and its In transition played, only when none exists. An
            // aborted move keeps its effect, so the next move reuses it without playing In again.
            if (null == m_transitionEffect)
            {
                var transitionPrefab = assets.LoadEmbedAsset<GameObject>("UI/TransitionEffect");
                var transitionObj = Instantiate(transitionPrefab);
                m_transitionEffect = transitionObj.GetComponent<TransitionEffect>();
                m_transitionEffect.name = transitionPrefab.name;
                m_transitionEffect.transform.SetParent(m_viewContainer.transform);
                m_transitionEffect.transform.SetAsLastSibling();
                yield return StartCoroutine(m_transitionEffect.In());
            }

            foreach (var i in views)
                InternalRemoveView(i);
            yield return null;

            if (m_Event17022401_page > 0)
            {
                yield return StartCoroutine(Event17022401SavePage());
            }

            // Each service is shut down in a separate frame, and bundles are unloaded before the
            // unused-asset sweep and the forced garbage collection.
            Container.Get<ModalService>().CloseRayGuard(true);
            Container.Get<SoundService>().Voice.RemoveAll();
            yield return null;

            Container.Get<RpcService>().Terminate();
            yield return null;

            Container.Get<AssetLoadService>().Terminate();
            yield return null;

            Container.Get<HttpRequester>().Terminate();
            yield return null;

            assets.UnloadBundles();
            yield return assets.UnloadUnusedAssets();

            GC.Collect();
            GC.WaitForPendingFinalizers();

            var sound = Container.Get<SoundService>();
            sound.setBgmName(string.Empty);

            // These steps see the unsuffixed view name, because InternalLoadView adds any
            // "_Google" suffix only further below.
            yield return StartCoroutine(EventLooksUpdate(c.viewName));
            yield return StartCoroutine(MenuUpdate(c.viewName));

            if (Container.Get<Engine>().user.isLoggedin)
            {
                // The wait between downloads is INDEX_DOWNLOAD_INTERVAL times 60 seconds. For
                // example, an interval of 5 allows one download per 300 seconds.
                if (DateTime.Now >= m_previousGotIndexTime)
                {
                    var r = new ParallelRequest();
                    r.LoadIndex();
                    yield return r.RequestWait();

                    var interval = Container.Get<Engine>().config.general.INDEX_DOWNLOAD_INTERVAL * 60;
                    m_previousGotIndexTime = DateTime.Now.AddSeconds(interval);
                }
            }

            yield return StartCoroutine(InternalPreloadBundles()); //プレロードファイルのロード
            yield return StartCoroutine(LoadBattleFieldBundles(c.viewName));
            yield return StartCoroutine(InternalLoadView(c));

            // If another move was requested while this one loaded, the new instance is discarded
            // and m_isMoving is cleared. OnEngineUpdate then starts the newer move, with the
            // transition effect still in place.
            if (null != m_moveContext)
            {
                Destroy(c.instance.gameObject);
                m_isMoving = false;
                yield break;
            }

            yield return StartCoroutine(InternalAddView(c));

            if (null != m_transitionEffect)
            {
                yield return StartCoroutine(m_transitionEffect.Out());
                Destroy(m_transitionEffect.gameObject);
                m_transitionEffect = null;
            }

            m_isMoving = false;
            // OnViewMoved is sent only after the transition has finished and been destroyed.
            c.instance.BroadcastMessage(EVENT_VIEW_MOVED, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Holds one load request. AddView returns it as IProgress, and AddActionWait casts it back
        /// to read its coroutine. instance is set only after a successful load.
        /// </summary>
        private class LoadViewContext : IProgress
        {
            public string viewName;
            public string actionName;
            public ActionArgs actionArgs;
            public OnAddedActionDelegate onAddedAction;
            public View instance;
            public Coroutine coroutine;

            public float progress { get; set; }
            public bool isDone { get; set; }
        }

        public TAction GetAction<TAction>() where TAction : Action
        {
            // Returns the last match in hierarchy order, including inactive views, or null if
            // none. Loaded views are placed last, so the most recently loaded match usually comes
            // last.
            return m_viewContainer.GetComponentsInChildren<TAction>(true).LastOrDefault();
        }

        public void RemoveAction(Action action)
        {
            // Removes the action's whole view. Nothing happens when action.view is not a View.
            InternalRemoveView(action.view as View);
        }
        public void RemoveAction<TAction>() where TAction : Action
        {
            RemoveAction(GetAction<TAction>());
        }
        
        public void MoveView(string viewName, string actionName, ActionArgs actionArgs)
        {
            // Throws only when a move is running and another is already queued. Otherwise any
            // pending request is replaced, so the last call before OnEngineUpdate takes effect.
            if (m_isMoving && null != m_moveContext)
            {
                throw new Exception(string.Empty);
            }

            m_moveContext = new LoadViewContext();
            m_moveContext.viewName = viewName;
            m_moveContext.actionName = actionName;
            m_moveContext.actionArgs = actionArgs;
        }
        /// <summary>
        /// Event ids in this table use the mapped screen name. For example, 15121101 becomes
        /// "Event2015XmasView" and "Event2015XmasAction", while any other id N becomes "EventNView"
        /// and "EventNAction".
        /// </summary>
        private static readonly Dictionary<int, string> NAMED_EVENT_SCREENS = new Dictionary<int, string> {
            { 15073101, "SummerFes2015" }, { 15090101, "FirstAnniversary" }, { 15102301, "Event2015Halloween" },
            { 15121101, "Event2015Xmas" }, { 16010101, "Event2016NewYear" }, { 16012901, "Event2016Valentine" } };
        public void MoveEventView(int _EventID)
        {
            string viewName = "Event" + _EventID + "View";
            string actionName = "Event" + _EventID + "Action";
            // 2015年〜2016年2月のイベントは画面クラスがイベント名で付いている
            string screen;
            if (NAMED_EVENT_SCREENS.TryGetValue(_EventID, out screen)) { viewName = screen + "View"; actionName = screen + "Action"; }

            if (m_isMoving && null != m_moveContext)
            {
                throw new Exception(string.Empty);
            }

            // An event move carries no action arguments, so the view's ViewLoadEvent holds null
            // args.
            m_moveContext = new LoadViewContext();
            m_moveContext.viewName = viewName;
            m_moveContext.actionName = actionName;
        }

        public void MoveAction<TAction>(ActionArgs actionArgs = null)
        {
            MoveAction(typeof(TAction), actionArgs);
        }

        public void MoveAction(Type actionType, ActionArgs actionArgs = null)
        {
            // The action's own type name is the action name, and the view name comes from its base
            // type's last generic argument.
            var viewName = ActionTypeToViewName(actionType);
            MoveView(viewName, actionType.Name, actionArgs);
        }

        //新しいViewを追加する、同じViewが複数追加されるのを禁止
        public IProgress AddView(string viewName, string actionName, ActionArgs actionArgs, OnAddedActionDelegate onAddedAction)
        {
            // Only loads still in progress count as duplicates. A view that has already finished
            // loading can be added again.
            if (m_addContexts.Any(i => i.viewName == viewName))
            {
                throw new Exception(string.Empty);
            }

            var c = new LoadViewContext();
            m_addContexts.Add(c);
            c.viewName = viewName;
            c.actionName = actionName;
            c.actionArgs = actionArgs;
            c.onAddedAction = onAddedAction;
            // The context is registered before the coroutine starts, and StartCoroutine runs the
            // load up to its first yield at once.
            c.coroutine = StartCoroutine(InternalAddView(c));
            return c;
        }

        public IProgress AddAction(Type actionType, ActionArgs actionArgs = null, OnAddedActionDelegate onAddedAction = null)
        {
            var viewName = ActionTypeToViewName(actionType);
            return AddView(viewName, actionType.Name, actionArgs, onAddedAction);
        }

        public IProgress AddAction<TAction>(ActionArgs actionArgs = null, OnAddedActionDelegate onAddedAction = null) where TAction : Action
        {
            return AddAction(typeof (TAction), actionArgs, onAddedAction);
        }

        public Coroutine AddActionWait(Type actionType, ActionArgs actionArgs = null, OnAddedActionDelegate onAddedAction = null)
        {
            var c = AddAction(actionType, actionArgs, onAddedAction) as LoadViewContext;
            // Callers can yield on this coroutine to wait until the view has been added.
            return c.coroutine;
        }

        public Coroutine AddActionWait<TAction>(ActionArgs actionArgs = null, OnAddedActionDelegate onAddedAction = null) where TAction : Action
        {
            return AddActionWait(typeof(TAction), actionArgs, onAddedAction);
        }

        public IProgress AddPopupAction<TAction>(ActionArgs actionArgs = null,
            OnAddedActionDelegate onAddedAction = null,
            OnRemovedActionDelegate onRemovedAction = null,
            bool showLoading = true,
            NullableColor overlayColor = null) where TAction : Action
        {
            var c = new LoadPopupActionContext();
            c.onAddedAction = onAddedAction;
            c.onRemoveAction = onRemovedAction;
            c.showLoading = showLoading;
            c.overlayColor = overlayColor;
            // The loading indicator opened here is closed in the added-callback, or when the load
            // fails, so it stays up for the whole view load.
            if (c.showLoading) Container.Get<ModalService>().OpenLoading(null);
            IProgress p;
            try
            {
                p = AddAction<TAction>(actionArgs, MakeAddedActionDelegate(c));
            }
            catch
            {
                if (c.showLoading) Container.Get<ModalService>().CloseLoading();
                throw;
            }
            // The watcher closes the loading indicator only when the load ends without completing.
            if (c.showLoading) StartCoroutine(CloseLoadingOnFailure(p as LoadViewContext));
            return p;
        }

        private IEnumerator CloseLoadingOnFailure(LoadViewContext c)
        {
            while (m_addContexts.Contains(c)) yield return null;
            // Success and failure both remove the context from m_addContexts, and isDone tells
            // them apart. On success the added-callback has already closed the indicator.
            if (!c.isDone) Container.Get<ModalService>().CloseLoading();
        }

        private class LoadPopupActionContext
        {
            public OnAddedActionDelegate onAddedAction;
            public OnRemovedActionDelegate onRemoveAction;
            public bool showLoading;
            public NullableColor overlayColor;
        }

        private OnAddedActionDelegate MakeAddedActionDelegate(LoadPopupActionContext c)
        {
            // Closes the loading indicator, shows the view as a popup with the chosen overlay,
            // then runs the caller's callback and subscribes the remove handler. The stored
            // callbacks are cleared afterwards, so a second call would not run them again.
            return (a) =>
            {
                var modal = Container.Get<ModalService>();
                if (c.showLoading) modal.CloseLoading();
                modal.OpenPopupView(a.view, c.overlayColor);
                if (null != c.onAddedAction) c.onAddedAction(a);
                if (null != c.onRemoveAction) a.RemovedActionEvent += c.onRemoveAction;
                c.onAddedAction = null;
                c.onRemoveAction = null;
            };
        }

        private IEnumerator LoadBattleFieldBundles(string _ViewName = "")
        {
            bool isLoad = false;
            if (_ViewName != string.Empty)
            {
                // The match is case-sensitive on the first 11 characters. For example,
                // "BattlefieldTopView" loads the common bundle, but "BattleFieldView" does not.
                if (_ViewName.Length >= 11)
                {
                    string namestr = _ViewName.Substring(0, 11);
                    if (namestr == "Battlefield")
                    {
                        isLoad = true;
                    }
                }
            }
            if (!isLoad)
            {
                yield break;
            }
            string BattleFieldUIstr = "LwfdatasBattlefield/BattleFieldCommon";

            var r = new ParallelRequest();
            r.LoadBundleAsync(BattleFieldUIstr);

            yield return r.RequestWait();
        }

        public bool getIsPrologueViewed()
        {
            // Reading the flag clears it, so a second call returns false until setIsPrologueViewed
            // is called again.
            bool ret = false;
            ret = m_Event17022401_isPrologueViewed;
            m_Event17022401_isPrologueViewed = false;
            return ret;
        }
        public void setIsPrologueViewed(bool _isPrologueViewed)
        {
            m_Event17022401_isPrologueViewed = _isPrologueViewed;
        }

        /// <summary> //ページリセット保存
        /// 読了したエピソードまで反映後message_page値を0(nil)に更新
        /// </summary>
        public void setEvent17022401SavePage(int _savepage)
        {
            m_Event17022401_page = _savepage;
        }
        private IEnumerator Event17022401SavePage()
        {
            //ここでページリセットを保存
            if (m_Event17022401_page > 0)
            {
                // The page is saved once and then reset to zero, so the next move does not send it
                // again.
                yield return Container.Get<RpcService>().CallWait(Event17022401.SavePage(m_Event17022401_page));
                setEvent17022401SavePage(0);
            }
            yield break;
        }

        public string getEventLooksMypageBGM()
        {
            // Returns string.Empty until a mypage replacement has been found.
            return m_eventLooks_MypageBGM;
        }
        private IEnumerator EventLooksUpdate(string _ViewName)
        {
            //ビュー遷移したらイベント見た目の更新
            //ここで更新されたデータをmypageにあるBGMにも反映する!!

            string ViewKey = string.Empty;

            // Only these three views clear and refresh the looks. For any other view, m_eventLooks
            // keeps its previous value and no RPC is made. When events are disabled, the looks
            // stay null.
            switch (_ViewName)
            {
                case "MypageView":
                    m_eventLooks = null;
                    if (!EventHelper.enableEvent) yield break;
                    ViewKey = "mypage"; 
                    break;
                case "TerritoryView":
                    m_eventLooks = null;
                    if (!EventHelper.enableEvent) yield break;
                    ViewKey = "territory"; 
                    break;
                case "DeckView":
                    m_eventLooks = null;
                    if (!EventHelper.enableEvent) yield break;
                    ViewKey = "deck"; 
                    break;
            }


            if (ViewKey != string.Empty)
            {
                RpcService rpc = Container.Get<RpcService>();
                RpcService.Response response = rpc.ObtainResponse();
                yield return rpc.CallWait(Brirezo.Commands.Event.GetLooks(ViewKey), response);
                m_eventLooks = (JsonCollection)response.result;

                if (ViewKey == "mypage" && m_eventLooks != null)
                {
                    // Finds the row whose object_name is "bgm". If no such row exists, the
                    // previous mypage BGM is kept.
                    JsonDictionary bgmRow = (JsonDictionary)m_eventLooks?.Find(i => (string)i["object_name"] == "bgm");
                    if ((bgmRow != null) && (bgmRow.ContainsKey("replacement_name")))
                    {
                        m_eventLooks_MypageBGM = (string)bgmRow["replacement_name"];
                    }
                }
            }
        }

        private IEnumerator MenuUpdate(string _ViewName)
        {
            // m_MagicShopCampaign is cleared here, but the badge and campaign data keep their old
            // values unless the refetch below runs.
            m_MailCount = 0;
            m_MissionCount = 0;
            m_canGachaFree = false;
            m_itemShopHasNew = false;
            m_MagicShopCampaign = null;

            bool isUpdate = false;

            string namestr = _ViewName.Substring(0, 5);
            // An "Event<id>View" is refreshed only while that id is among the current main events.
            if (namestr == "Event" && EventHelper.enableEvent)
            {
                //イベント開催していたイベントIDのリスト取得
                List<int> eventIDs = EventHelper.getNowEventMainIDs();
                if (eventIDs != null)
                {
                    foreach (int _event_id in eventIDs)
                    {
                        if (_ViewName == "Event" + _event_id + "View")
                        {
                            isUpdate = true;
                        }
                    }
                }
            }

            switch (_ViewName)
            {
                case "MypageView":
                case "AllUnitView":
                case "TerritoryView":
                case "DeckView":
                case "LargeBossGateView":
                case "QuestView":
                case "CharaStoryView":
                case "CollectionListView":
                case "BattlefieldTopView":
                case "ComposeView":
                case "TransmigrationView":
                case "DungeonView":
                    isUpdate = true;
                    break;
                default:
                    break;
            }

            if (isUpdate)
            {
                // The five fetches run one after another, each awaited before the next starts.
                yield return setMailCountInit();
                yield return setMissionCountInit();
                yield return setCanGachaFreeInit();
                yield return setShopHasNew();
                yield return setMagicShopCampaignInit();
            }

            yield break;
        }

        //郵便ボックス未読数の初期化処理
        public Coroutine setMailCountInit() //初期化コルーチン開始
        {
            return StartCoroutine(setMailCount());
        }
        public IEnumerator setMailCount()
        {
            RpcService Rpc = Container.Get<RpcService>();
            RpcService.Response res;
            // Updates the mailbox first without reading a response, then reads the unread count
            // from the summary.
            yield return Rpc.CallWait(MailBox.Update());
            res = Rpc.ObtainResponse();
            yield return Rpc.CallWait(MailBox.GetSummary(), res);
            m_MailCount = (int)res.result["count"];
        }

        //成長ミッションの初期化処理
        public Coroutine setMissionCountInit() //初期化コルーチン開始
        {
            return StartCoroutine(setMissionCount());
        }
        public IEnumerator setMissionCount()
        {
            RpcService Rpc = Container.Get<RpcService>();
            RpcService.Response res = Rpc.ObtainResponse();
            yield return Rpc.CallWait(GrowthMission.NewAttained(), res);
            // The boolean result becomes 1 or 0, so this value is a flag rather than a count.
            m_MissionCount = ((bool)res.result) ? 1 : 0;
        }

        //次回無料ガチャの提唱の初期化処理
        public Coroutine setCanGachaFreeInit() //初期化コルーチン開始
        {
            return StartCoroutine(setCanGachaFree());
        }
        public IEnumerator setCanGachaFree()
        {
            RpcService Rpc = Container.Get<RpcService>();
            RpcService.Response res = Rpc.ObtainResponse();
            yield return Rpc.CallWait(Gacha.CanDrawFree(), res);
            m_canGachaFree = (bool)res.result;
        }

        //ショップ新商品の初期化処理
        public Coroutine setShopHasNewInit() //初期化コルーチン開始
        {
            return StartCoroutine(setShopHasNew());
        }
        public IEnumerator setShopHasNew()
        {
            RpcService Rpc = Container.Get<RpcService>();
            RpcService.Response res = Rpc.ObtainResponse();
            yield return Rpc.CallWait(ItemShop.HasNew(), res);
            m_itemShopHasNew = (bool)res.result;
        }

        //マジックショップのキャンペーン状態取得
        public bool isMagicShopCampaign()
        {
            // True whenever the last GetCampaign call returned a result, whether or not it held
            // campaign_data.
            if (m_MagicShopCampaign != null) return true;
            return false;
        }
        public bool getIsMagicShopCampaignBadge()
        {
            return m_MagicShopCampaignIsBadge;
        }
        public void setIsMagicShopCampaignBadge(bool _isBadge)
        {
            m_MagicShopCampaignIsBadge = _isBadge;
        }
        public JsonDictionary getMagicShopCampaignCampainData()
        {
            return m_MagicShopCampaignCampainData;
        }
        public Coroutine setMagicShopCampaignInit()
        {
            return StartCoroutine(setMagicShopCampaign());
        }
        public IEnumerator setMagicShopCampaign()
        {
            RpcService Rpc = Container.Get<RpcService>();
            RpcService.Response res = Rpc.ObtainResponse();
            yield return Rpc.CallWait(MagicShop.GetCampaign(), res);
            // A missing campaign_data or user_status key resets its cached value, and a null
            // result resets both values.
            m_MagicShopCampaign = (JsonDictionary)res.result;

            if (m_MagicShopCampaign != null)
            {

                if (m_MagicShopCampaign.ContainsKey("campaign_data"))//キャンペーン中の場合
                {
                    m_MagicShopCampaignCampainData = (JsonDictionary)m_MagicShopCampaign["campaign_data"];
                }
                else
                {
                    m_MagicShopCampaignCampainData = null;
                }

                if (m_MagicShopCampaign.ContainsKey("user_status"))//ユーザに次の販売内容が存在するかNEW表示確認
                {
                    JsonDictionary matchcampaign = (JsonDictionary)m_MagicShopCampaign["user_status"];
                    m_MagicShopCampaignIsBadge = (bool)matchcampaign["new"];
                }
                else
                {
                    m_MagicShopCampaignIsBadge = false;
                }
            }
            else
            {
                m_MagicShopCampaignCampainData = null;
                m_MagicShopCampaignIsBadge = false;
            }

        }
    }

    /// <summary>
    /// Sent as the parameter of OnViewLoading. Its args may be null, as in event moves or when no
    /// arguments were given.
    /// </summary>
    public class ViewLoadEvent
    {
        public ActionArgs args;

        public ViewLoadEvent(ActionArgs args)
        {
            this.args = args;
        }
    }
}
