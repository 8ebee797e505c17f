// Stand-in for UniRx's Subject<T>: an observer that passes what it is given to all who subscribe
// to it. After it ends, a new subscriber gets the ending at once. The last-value subject below
// (internal) backs Observable.Start and FromAsyncPattern.
using System;
using System.Collections.Generic;
using UniRx.Operators;

namespace UniRx
{
    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly object m_gate = new object();
        readonly List<IObserver<T>> m_observers = new List<IObserver<T>>();
        bool m_stopped;
        Exception m_error;

        IObserver<T>[] Snapshot() { lock (m_gate) return m_observers.ToArray(); }

        public void OnNext(T value)
        {
            lock (m_gate) if (m_stopped) return;
            foreach (var o in Snapshot()) o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (error == null) throw new ArgumentNullException("error");
            IObserver<T>[] targets;
            lock (m_gate)
            {
                if (m_stopped) return;
                m_stopped = true;
                m_error = error;
                targets = m_observers.ToArray();
                m_observers.Clear();
            }
            foreach (var o in targets) o.OnError(error);
        }

        public void OnCompleted()
        {
            IObserver<T>[] targets;
            lock (m_gate)
            {
                if (m_stopped) return;
                m_stopped = true;
                targets = m_observers.ToArray();
                m_observers.Clear();
            }
            foreach (var o in targets) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            Exception error;
            lock (m_gate)
            {
                if (!m_stopped)
                {
                    m_observers.Add(observer);
                    return new ActionDisposable(() => { lock (m_gate) m_observers.Remove(observer); });
                }
                error = m_error;
            }
            if (error != null) observer.OnError(error); else observer.OnCompleted();
            return ActionDisposable.Empty;
        }
    }

    // Keeps the last value and gives it, with the ending, to everyone once the source completes.
    internal sealed class LastValueSubject<T> : IObserver<T>, IObservable<T>
    {
        /// <summary>
        /// Unlike UniRx's AsyncSubject, which rejects a null error at once, this class accepts
        /// null: OnError marks itself done and stores null, and only then does the inner Subject
        /// throw ArgumentNullException. Later values are then ignored, and late subscribers get the
        /// last value and OnCompleted.
        /// </summary>
        readonly Subject<T> m_inner = new Subject<T>();
        readonly object m_gate = new object();
        bool m_done, m_hasValue;
        T m_value;
        Exception m_error;

        public void OnNext(T value) { lock (m_gate) if (!m_done) { m_value = value; m_hasValue = true; } }

        public void OnError(Exception error)
        {
            lock (m_gate) { if (m_done) return; m_done = true; m_error = error; }
            m_inner.OnError(error);
        }

        public void OnCompleted()
        {
            lock (m_gate) { if (m_done) return; m_done = true; }
            if (m_hasValue) m_inner.OnNext(m_value);
            m_inner.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (m_gate)
            {
                if (!m_done) return m_inner.Subscribe(observer);
            }
            if (m_error != null) { observer.OnError(m_error); return ActionDisposable.Empty; }
            if (m_hasValue) observer.OnNext(m_value);
            observer.OnCompleted();
            return ActionDisposable.Empty;
        }
    }
}
