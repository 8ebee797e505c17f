/*
 * Base MonoBehaviour for screen actions. It tracks whether its view has finished loading, holds a
 * result, and hands that result to RemovedActionEvent subscribers when Unity destroys the
 * component. RemoveSelf records an optional result and asks the dispatcher, reached through the
 * Engine resolved from the DI container, to remove the action. Subscribers receive whatever result
 * is stored when OnDestroy runs. View loading runs OnViewLoad as a coroutine, with isLoaded false
 * until it ends, and the generic subclasses only retype the view property.
 */
using System.Collections;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Types;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Brirezo.Core
{
    /// <summary>
    ///    何か情報 を取得するクラス.
    /// </summary>
    public abstract class Action : MonoBehaviour
    {
        //! リザルト.
        private ActionResult m_result;
        //! イベント.
        public event OnRemovedActionDelegate RemovedActionEvent;

        /// <summary>
        ///    ビューがロードされているかを取得する.
        /// </summary>
        /// <value>ビューがロードされているか.</value>
        public bool isLoaded { get; protected set; }

        /// <summary>
        ///    このスクリプトが破棄されたとき.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Skipped when nobody has subscribed, since the event field is then null.
            if (RemovedActionEvent != null)
            {
                // Passes null when neither SetResult nor RemoveSelf with a result was called.
                RemovedActionEvent(m_result);
            }

            // Drops all subscribers so they are not called again and are no longer referenced by
            // this object.
            RemovedActionEvent = null;
        }

        /// <summary>
        ///     ビューがロードされたとき.
        /// </summary>
        void OnViewLoadStart(ViewLoadEvent eventData)
        {
            // Starts OnViewLoading, which clears isLoaded and sets it once OnViewLoad completes.
            StartCoroutine(OnViewLoading(eventData));
        }

        /// <summary>
        ///     ビューがロード中.
        /// </summary>
        private IEnumerator OnViewLoading(ViewLoadEvent eventData)
        {
            isLoaded = false;
            // Waits for the whole override, including its own yields, before marking the view
            // loaded; if the GameObject is deactivated or the coroutine is stopped first, isLoaded
            // stays false.
            yield return StartCoroutine(OnViewLoad(eventData));
            isLoaded = true;
        }

        /// <summary>
        ///     ビューがロードされているとき.
        /// </summary>
        protected virtual IEnumerator OnViewLoad(ViewLoadEvent eventData) { yield break; }

        //! エンジンを取得.
        public Engine engine { get { return Or.DI.Container.Get<Engine>(); } }
        //! ディスパッチャーを取得.
        public Dispatcher dispatcher { get { return engine.dispatcher; } }
        //! ビューを取得.
        public virtual View view { get { return GetComponent<View>(); } }

        /// <summary>
        /// Overwrites any earlier result; the last value stored before OnDestroy is the one
        /// subscribers receive.
        /// </summary>
        protected void SetResult(ActionResult result)
        {
            m_result  = result;
        }

        /// <summary>
        /// Removes the action without touching a result already stored with SetResult.
        /// </summary>
        public void RemoveSelf() { RemoveSelf(null); }

        public void RemoveSelf(ActionResult result)
        {
            // A null argument keeps the earlier result instead of clearing it.
            if (result != null)
            {
                SetResult(result);
            }

            // The dispatcher is fetched through the Engine resolved from the container on each
            // access.
            dispatcher.RemoveAction(this);
        }
    }

    /// <summary>
    ///    アクション クラス.
    /// </summary>
    /// <typeparam name="TView">ビューの型.</typeparam>
    public abstract class Action<TView> : Action where TView : View
    {
        /// <summary>
        /// Hides the base view with new, so it returns TView only when accessed through this type;
        /// through a plain Action reference the base View lookup runs.
        /// </summary>
        public new TView view { get { return GetComponent<TView>(); } }
    }

    /// <summary>
    /// アクション クラス.
    /// </summary>
    /// <typeparam name="TView">ビューの型.</typeparam>
    [Obsolete("aaa")]
    public abstract class Action<TRoot, TView> : Action
        where TRoot : View
        where TView : View
    {
        /// <summary>
        /// Hides the base view in the same way as the one-parameter version; the lookup uses only
        /// TView.
        /// </summary>
        public new TView view { get { return GetComponent<TView>(); } }
    }

    /// <summary>
    /// アクション引数.
    /// </summary>
    public abstract class ActionArgs : MimeTia.ActionArgs { }

    /// <summary>
    /// アクション後のパラメータ.
    /// </summary>
    public abstract class ActionResult { }
}
