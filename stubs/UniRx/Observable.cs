// Stand-in for UniRx's Observable: the factories and operators that src/ calls, working on
// System.IObservable<T>. An exception thrown by a selector, predicate or action given to an
// operator goes to OnError; one thrown by the final subscriber goes back to whoever raised it.
using System;
using UniRx.Operators;

namespace UniRx
{
    public static partial class Observable
    {
        static IObservable<T> Make<T>(Func<IObserver<T>, IDisposable> subscribe) { return new AnonymousObservable<T>(subscribe); }

        static IDisposable On<T>(IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, onError, onCompleted));
        }

        // ---- factories ----

        public static IObservable<T> Return<T>(T value)
        {
            return Make<T>(o => { o.OnNext(value); o.OnCompleted(); return ActionDisposable.Empty; });
        }

        public static IObservable<T> Throw<T>(Exception error)
        {
            return Make<T>(o => { o.OnError(error); return ActionDisposable.Empty; });
        }

        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory)
        {
            return Make<T>(o =>
            {
                IObservable<T> source;
                try { source = observableFactory(); }
                catch (Exception e) { o.OnError(e); return ActionDisposable.Empty; }
                return source.Subscribe(o);
            });
        }

        /// <summary>Emits 0 once after dueTime on the main thread (at the earliest the next frame).</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            // This stub always schedules the timer on Scheduler.MainThread. UniRx's
            // Timer(TimeSpan) instead uses Scheduler.DefaultSchedulers.TimeBasedOperations, which
            // is the main-thread scheduler unless it has been set to another.
            return Make<long>(o => Scheduler.MainThread.Schedule(dueTime, () => { o.OnNext(0L); o.OnCompleted(); }));
        }

        /// <summary>Runs the action at once on the scheduler; subscribers get Unit when it has run.</summary>
        public static IObservable<Unit> Start(Action action, IScheduler scheduler)
        {
            var subject = new LastValueSubject<Unit>();
            scheduler.Schedule(() =>
            {
                try { action(); }
                catch (Exception e) { subject.OnError(e); return; }
                subject.OnNext(Unit.Default);
                subject.OnCompleted();
            });
            return subject;
        }

        /// <summary>Turns a Begin/End pair into a function that starts the operation when called.</summary>
        public static Func<IObservable<Unit>> FromAsyncPattern(Func<AsyncCallback, object, IAsyncResult> begin, Action<IAsyncResult> end)
        {
            return () =>
            {
                var subject = new LastValueSubject<Unit>();
                try
                {
                    begin(ar =>
                    {
                        try { end(ar); }
                        catch (Exception e) { subject.OnError(e); return; }
                        subject.OnNext(Unit.Default);
                        subject.OnCompleted();
                    }, null);
                }
                catch (Exception e) { subject.OnError(e); }
                return subject;
            };
        }

        // The same for an operation with a result; its observable starts on subscription.
        internal static IObservable<T> FromBeginEnd<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            return Make<T>(o =>
            {
                var cancel = new CancelFlag();
                try
                {
                    begin(ar =>
                    {
                        if (cancel.Cancelled) return;
                        T result;
                        try { result = end(ar); }
                        catch (Exception e) { Guard(() => o.OnError(e)); return; }
                        Guard(() => { o.OnNext(result); o.OnCompleted(); });
                    }, null);
                }
                catch (Exception e) { o.OnError(e); }
                return cancel;
            });
        }

        // Callbacks of .NET's asynchronous calls run on pool threads: a subscriber's exception there
        // is logged, as in Unity, instead of ending the process.
        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        // ---- operators ----

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Make<T>(o => source.Subscribe(o));
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return Make<Unit>(o => On(source, x => o.OnNext(Unit.Default), o.OnError, o.OnCompleted));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Make<T>(o => On(source, x =>
            {
                bool pass;
                try { pass = predicate(x); }
                catch (Exception e) { o.OnError(e); return; }
                if (pass) o.OnNext(x);
            }, o.OnError, o.OnCompleted));
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Make<TR>(o => On(source, x =>
            {
                TR r;
                try { r = selector(x); }
                catch (Exception e) { o.OnError(e); return; }
                o.OnNext(r);
            }, o.OnError, o.OnCompleted));
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Make<T>(o => On(source, x =>
            {
                try { onNext(x); }
                catch (Exception e) { o.OnError(e); return; }
                o.OnNext(x);
            }, o.OnError, o.OnCompleted));
        }

        /// <summary>Subscribes to other for each value of source; ends when all have ended.</summary>
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
        {
            return SelectMany(source, _ => other);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Make<TR>(o =>
            {
                var gate = new object();
                var group = new DisposableGroup();
                int active = 1;
                Action done = () => { lock (gate) if (--active == 0) o.OnCompleted(); };
                Action<Exception> fail = e => { lock (gate) { active = -1; o.OnError(e); } };
                group.Add(On(source, x =>
                {
                    IObservable<TR> inner;
                    try { inner = selector(x); }
                    catch (Exception e) { fail(e); return; }
                    lock (gate) active++;
                    var slot = new SerialDisposable();
                    group.Add(slot);
                    slot.Disposable = On(inner, y => { lock (gate) o.OnNext(y); }, fail, () => { group.Remove(slot); done(); });
                }, fail, done));
                return group;
            });
        }

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception
        {
            return Make<T>(o =>
            {
                var slot = new SerialDisposable();
                slot.Disposable = On(source, o.OnNext, e =>
                {
                    var match = e as TException;
                    if (match == null) { o.OnError(e); return; }
                    IObservable<T> next;
                    try { next = errorHandler(match); }
                    catch (Exception e2) { o.OnError(e2); return; }
                    slot.Disposable = next.Subscribe(o);
                }, o.OnCompleted);
                return slot;
            });
        }

        /// <summary>On an error of type TException calls errorAction and ends normally; other errors pass.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception
        {
            return Make<T>(o => On(source, o.OnNext, e =>
            {
                var match = e as TException;
                if (match == null) { o.OnError(e); return; }
                try { errorAction(match); }
                catch (Exception e2) { o.OnError(e2); return; }
                o.OnCompleted();
            }, o.OnCompleted));
        }

        /// <summary>Runs finallyAction once, after the ending is passed on or when unsubscribed.</summary>
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return Make<T>(o =>
            {
                var once = new ActionDisposable(finallyAction);
                var sub = On(source, o.OnNext,
                    e => { try { o.OnError(e); } finally { once.Dispose(); } },
                    () => { try { o.OnCompleted(); } finally { once.Dispose(); } });
                return new ActionDisposable(() => { sub.Dispose(); once.Dispose(); });
            });
        }

        /// <summary>Fails with TimeoutException when dueTime passes with no notification (timed on the main thread).</summary>
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            // This stub always times on Scheduler.MainThread. UniRx's Timeout(TimeSpan) instead
            // uses Scheduler.DefaultSchedulers.TimeBasedOperations, which is the main-thread
            // scheduler unless it has been set to another.
            var scheduler = Scheduler.MainThread;
            return Make<T>(o =>
            {
                var gate = new object();
                long id = 0;
                bool over = false;
                var timer = new SerialDisposable();
                Action arm = null;
                arm = () =>
                {
                    long mine;
                    lock (gate) mine = id;
                    timer.Disposable = scheduler.Schedule(dueTime, () =>
                    {
                        lock (gate) { if (over || id != mine) return; over = true; }
                        o.OnError(new TimeoutException());
                    });
                };
                Func<bool> pass = () => { lock (gate) { if (over) return false; id++; return true; } };
                arm();
                var sub = On(source,
                    x => { if (pass()) { o.OnNext(x); arm(); } },
                    e => { if (pass()) { lock (gate) over = true; timer.Dispose(); o.OnError(e); } },
                    () => { if (pass()) { lock (gate) over = true; timer.Dispose(); o.OnCompleted(); } });
                return new ActionDisposable(() => { timer.Dispose(); sub.Dispose(); });
            });
        }

        /// <summary>Subscribes again after an error, retryCount subscriptions in all.</summary>
        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount)
        {
            return Make<T>(o =>
            {
                var slot = new SerialDisposable();
                int attempts = 0;
                Action subscribe = null;
                subscribe = () =>
                {
                    attempts++;
                    slot.Disposable = On(source, o.OnNext, e =>
                    {
                        if (attempts < retryCount) subscribe(); else o.OnError(e);
                    }, o.OnCompleted);
                };
                subscribe();
                return slot;
            });
        }

        /// <summary>Delivers every notification on the main thread, in order, on the next frame.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Make<T>(o =>
            {
                var cancel = new CancelFlag();
                Action<Action> post = a => UnityEngine.FrameLoop.Post(() => { if (!cancel.Cancelled) a(); });
                var sub = On(source, x => post(() => o.OnNext(x)), e => post(() => o.OnError(e)), () => post(o.OnCompleted));
                return new ActionDisposable(() => { cancel.Dispose(); sub.Dispose(); });
            });
        }

        /// <summary>Makes the subscription to source (and so its work) happen on the scheduler.</summary>
        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            return Make<T>(o =>
            {
                var slot = new SerialDisposable();
                var scheduled = scheduler.Schedule(() => slot.Disposable = source.Subscribe(o));
                return new ActionDisposable(() => { scheduled.Dispose(); slot.Dispose(); });
            });
        }
    }
}
