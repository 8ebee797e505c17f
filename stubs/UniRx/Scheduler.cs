// Stand-in for UniRx's schedulers. MainThread runs work on the Unity stand-in's frame loop: work
// due now goes through FrameLoop.Post (safe from any thread); timed work is checked each frame by
// a hidden MonoBehaviour against Time.time (so it follows timeScale) and never runs in the frame
// it was scheduled in. ThreadPool runs work on .NET's thread pool.
using System;
using System.Collections.Generic;
using System.Threading;
using UniRx.Operators;
using UniRx.Toolkit;
using UnityEngine;

namespace UniRx
{
    public interface IScheduler
    {
        IDisposable Schedule(Action action);
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new MainThreadScheduler();
        public static readonly IScheduler ThreadPool = new ThreadPoolScheduler();

        sealed class MainThreadScheduler : IScheduler
        {
            public IDisposable Schedule(Action action)
            {
                var cancel = new CancelFlag();
                FrameLoop.Post(() => { if (!cancel.Cancelled) action(); });
                return cancel;
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                return MainThreadTimers.Add((float)Math.Max(0.0, dueTime.TotalSeconds), action);
            }
        }

        sealed class ThreadPoolScheduler : IScheduler
        {
            public IDisposable Schedule(Action action)
            {
                var cancel = new CancelFlag();
                System.Threading.ThreadPool.QueueUserWorkItem(_ => { if (!cancel.Cancelled) Run(action); });
                return cancel;
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                var cancel = new CancelFlag();
                Timer timer = null;
                timer = new Timer(_ => { timer.Dispose(); if (!cancel.Cancelled) Run(action); }, null, Timeout.Infinite, Timeout.Infinite);
                timer.Change(dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime, Timeout.InfiniteTimeSpan);
                return new ActionDisposable(() => { cancel.Dispose(); timer.Dispose(); });
            }

            // An exception on a pool thread is logged, as in Unity, instead of ending the process.
            static void Run(Action action)
            {
                try { action(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }

    internal sealed class CancelFlag : IDisposable
    {
        volatile bool m_cancelled;
        public bool Cancelled { get { return m_cancelled; } }
        public void Dispose() { m_cancelled = true; }
    }

    // The timed work of the main-thread scheduler, run by a hidden object's Update.
    internal static class MainThreadTimers
    {
        internal sealed class Entry : IDisposable
        {
            public float due;
            public int frame;
            public Action action;
            public volatile bool cancelled;
            public void Dispose() { cancelled = true; }
        }

        static readonly List<Entry> s_entries = new List<Entry>();
        static MainThreadTimerRunner s_runner;

        internal static IDisposable Add(float seconds, Action action)
        {
            var e = new Entry { due = Time.time + seconds, frame = Time.frameCount, action = action };
            // Without a runner (as while the scene is torn down) the work waits on the frame loop
            // with the runner's making, so a teardown (FrameLoop.Reset) drops both.
            if (s_runner == null) FrameLoop.Post(() => { EnsureRunner(); lock (s_entries) s_entries.Add(e); });
            else lock (s_entries) s_entries.Add(e);
            return e;
        }

        static void EnsureRunner()
        {
            if (s_runner != null) return;
            var go = new GameObject("UniRx.MainThreadTimers");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_runner = go.AddComponent<MainThreadTimerRunner>();
        }

        internal static void RunDue()
        {
            List<Entry> due;
            lock (s_entries)
            {
                s_entries.RemoveAll(e => e.cancelled);
                due = s_entries.FindAll(e => e.due <= Time.time && e.frame < Time.frameCount);
                foreach (var e in due) s_entries.Remove(e);
            }
            foreach (var e in due)
            {
                if (e.cancelled) continue;
                try { e.action(); } catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
            }
        }

        // The runner goes when the scene is torn down (FrameLoop.Reset); the work waiting on it
        // goes too, and the next timed work makes a new runner.
        internal static void Forget(MainThreadTimerRunner runner)
        {
            if (!ReferenceEquals(s_runner, runner)) return;
            s_runner = null;
            lock (s_entries) s_entries.Clear();
        }
    }
}

namespace UniRx.Toolkit
{
    // The hidden object that drives the main-thread timers each frame.
    internal sealed class MainThreadTimerRunner : MonoBehaviour
    {
        void Update() { MainThreadTimers.RunDue(); }
        void OnDestroy() { MainThreadTimers.Forget(this); }
    }
}
