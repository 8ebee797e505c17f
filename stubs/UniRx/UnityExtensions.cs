// Stand-in for UniRx's Unity bindings that src/ calls: UnityEvent and UI events as observables,
// AddTo (dispose when a component's object is destroyed, or with a CompositeDisposable) and its
// destroy trigger, and HttpWebRequest's asynchronous calls as observables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UniRx.Operators;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        /// <summary>Each Invoke of the event is a Unit; unsubscribing removes the listener.</summary>
        internal static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return new AnonymousObservable<Unit>(o =>
            {
                UnityAction call = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return new ActionDisposable(() => unityEvent.RemoveListener(call));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return new AnonymousObservable<T>(o =>
            {
                UnityAction<T> call = o.OnNext;
                unityEvent.AddListener(call);
                return new ActionDisposable(() => unityEvent.RemoveListener(call));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        /// <summary>A Unit for each click (each onClick.Invoke).</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return button.onClick.AsObservable();
        }

        /// <summary>The current isOn on subscription, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return new AnonymousObservable<bool>(o =>
            {
                o.OnNext(toggle.isOn);
                return toggle.onValueChanged.AsObservable().Subscribe(o);
            });
        }
    }

    /// <summary>Subscriptions held together; Clear disposes and forgets them.</summary>
    public sealed class CompositeDisposable
    {
        readonly List<IDisposable> m_items = new List<IDisposable>();

        public void Add(IDisposable item) { m_items.Add(item); }

        public void Clear()
        {
            var items = m_items.ToArray();
            m_items.Clear();
            foreach (var item in items) item.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null) { disposable.Dispose(); return disposable; }
            var go = gameObjectComponent.gameObject;
            var trigger = go.GetComponent<DisposeOnDestroyTrigger>() ?? go.AddComponent<DisposeOnDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        /// <summary>Adds the subscription to a group that disposes it with the others.</summary>
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    public static class WebRequestExtensions
    {
        public static IObservable<Stream> GetRequestStreamAsObservable(this WebRequest request)
        {
            return Observable.FromBeginEnd(request.BeginGetRequestStream, request.EndGetRequestStream);
        }

        /// <summary>The response; an HTTP error status arrives as OnError(WebException).</summary>
        public static IObservable<HttpWebResponse> GetResponseAsObservable(this HttpWebRequest request)
        {
            return Observable.FromBeginEnd(request.BeginGetResponse, ar => (HttpWebResponse)request.EndGetResponse(ar));
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Disposes what was added to it when its GameObject is destroyed.</summary>
    [DisallowMultipleComponent]
    public class DisposeOnDestroyTrigger : MonoBehaviour
    {
        readonly DisposableGroup m_onDestroy = new DisposableGroup();

        public void AddDisposableOnDestroy(IDisposable disposable) { m_onDestroy.Add(disposable); }

        void OnDestroy() { m_onDestroy.Dispose(); }
    }
}
