// Part of the UniRx stand-in: the plumbing behind every operator (an observable made from a
// subscribe function, the sink that keeps the OnNext*/(OnError|OnCompleted) order and frees the
// subscription when it ends, observers made of actions, small disposables).
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UniRx.Operators
{
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> m_subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { m_subscribe = subscribe; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            var sink = new Sink<T>(observer);
            sink.SetResource(m_subscribe(sink));
            return sink;
        }
    }

    // Passes notifications on until the first OnError/OnCompleted or until disposed; then it
    // disposes what the subscribe function returned.
    internal sealed class Sink<T> : IObserver<T>, IDisposable
    {
        readonly IObserver<T> m_observer;
        readonly object m_gate = new object();
        IDisposable m_resource;
        int m_stopped;
        bool m_resourceDisposed;

        public Sink(IObserver<T> observer) { m_observer = observer; }

        public void SetResource(IDisposable resource)
        {
            bool disposeNow;
            lock (m_gate) { m_resource = resource; disposeNow = m_resourceDisposed; }
            if (disposeNow && resource != null) resource.Dispose();
        }

        void DisposeResource()
        {
            IDisposable r;
            lock (m_gate) { if (m_resourceDisposed) return; m_resourceDisposed = true; r = m_resource; m_resource = null; }
            if (r != null) r.Dispose();
        }

        public void OnNext(T value) { if (Volatile.Read(ref m_stopped) == 0) m_observer.OnNext(value); }

        public void OnError(Exception error)
        {
            if (Interlocked.Exchange(ref m_stopped, 1) != 0) return;
            try { m_observer.OnError(error); } finally { DisposeResource(); }
        }

        public void OnCompleted()
        {
            if (Interlocked.Exchange(ref m_stopped, 1) != 0) return;
            try { m_observer.OnCompleted(); } finally { DisposeResource(); }
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref m_stopped, 1);
            DisposeResource();
        }
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> m_onNext;
        readonly Action<Exception> m_onError;
        readonly Action m_onCompleted;

        public ActionObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            m_onNext = onNext;
            m_onError = onError;
            m_onCompleted = onCompleted;
        }

        public void OnNext(T value) { if (m_onNext != null) m_onNext(value); }
        public void OnError(Exception error) { if (m_onError != null) m_onError(error); }
        public void OnCompleted() { if (m_onCompleted != null) m_onCompleted(); }

        // An error nobody handles is thrown again where it was raised, as the library does.
        public static readonly Action<Exception> Rethrow = e => ExceptionDispatchInfo.Capture(e).Throw();
    }

    internal sealed class ActionDisposable : IDisposable
    {
        Action m_action;
        public ActionDisposable(Action action) { m_action = action; }
        public void Dispose() { var a = Interlocked.Exchange(ref m_action, null); if (a != null) a(); }
        public static readonly IDisposable Empty = new ActionDisposable(null);
    }

    // Holds the current inner subscription; disposing it disposes that and any later one.
    internal sealed class SerialDisposable : IDisposable
    {
        readonly object m_gate = new object();
        IDisposable m_current;
        bool m_disposed;

        public IDisposable Disposable
        {
            set
            {
                IDisposable old;
                bool disposed;
                lock (m_gate) { disposed = m_disposed; old = m_current; if (!disposed) m_current = value; }
                if (old != null) old.Dispose();
                if (disposed && value != null) value.Dispose();
            }
        }

        public void Dispose()
        {
            IDisposable old;
            lock (m_gate) { if (m_disposed) return; m_disposed = true; old = m_current; m_current = null; }
            if (old != null) old.Dispose();
        }
    }

    // A group of subscriptions disposed together; one added after disposal is disposed at once.
    internal sealed class DisposableGroup : IDisposable
    {
        readonly object m_gate = new object();
        readonly System.Collections.Generic.List<IDisposable> m_items = new System.Collections.Generic.List<IDisposable>();
        bool m_disposed;

        public void Add(IDisposable d)
        {
            bool now;
            lock (m_gate) { now = m_disposed; if (!now) m_items.Add(d); }
            if (now) d.Dispose();
        }

        public void Remove(IDisposable d)
        {
            bool removed;
            lock (m_gate) removed = m_items.Remove(d);
            if (removed) d.Dispose();
        }

        public void Dispose()
        {
            IDisposable[] items;
            lock (m_gate) { if (m_disposed) return; m_disposed = true; items = m_items.ToArray(); m_items.Clear(); }
            foreach (var d in items) d.Dispose();
        }
    }
}
