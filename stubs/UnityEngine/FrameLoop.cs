// Part of the Unity stand-in: the frame loop that Unity's player runs. The start program (and a
// test) calls Step once a frame: Start, Update, Invoke, coroutines, LateUpdate, end-of-frame
// coroutines, then the objects destroyed during the frame go. Time follows the real clock,
// multiplied by Speed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Queue<System.Action> s_posted = new Queue<System.Action>();
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static double s_last;
        static double s_real;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        /// <summary>How many seconds of game time pass in one real second.</summary>
        public static float Speed { get; set; } = 1f;

        /// <summary>Runs an action on the next frame, on the loop's thread; safe from any thread.</summary>
        public static void Post(System.Action action) { lock (s_posted) s_posted.Enqueue(action); }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            double now = s_clock.Elapsed.TotalSeconds;
            double raw = Math.Max((now - s_last) * Speed, 1e-4);
            double dt = Math.Min(raw, Time.maximumDeltaTime);
            s_last = now;
            s_real += raw;
            Time.Advance((float)dt, (float)s_real);

            while (true)
            {
                System.Action a;
                lock (s_posted) { if (s_posted.Count == 0) break; a = s_posted.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }

            Scene.RunStarts();
            Scene.RunMessage("Update");
            RunInvokes();
            RunCoroutines(false);
            Scene.RunMessage("LateUpdate");
            Scene.RunMessage("OnGUI");
            GUI.EndFrame();
            RunCoroutines(true);
            RunDestroys();
        }

        /// <summary>Runs frames at Application.targetFrameRate (60 when unset) until the condition
        /// holds or the game time runs out; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup > end) return false;
                Pace();
                Step();
            }
            return true;
        }

        /// <summary>Runs the given number of frames at the frame rate.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) { Pace(); Step(); }
        }

        static void Pace()
        {
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double frame = 1.0 / (rate * Math.Max(Speed, 0.01f));
            double wait = frame - (s_clock.Elapsed.TotalSeconds - s_last);
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        /// <summary>Destroys the whole scene and every pending coroutine, invoke and destroy, and
        /// forgets the loaded resources: the player as it is when it starts.</summary>
        public static void Reset()
        {
            foreach (var root in Scene.Roots()) Scene.DestroyNow(root);
            Scene.Clear();
            s_coroutines.Clear();
            s_destroy.Clear();
            s_invokes.Clear();
            lock (s_posted) s_posted.Clear();
            Resources.Forget();
            Time.timeScale = 1f;
        }

        internal static void Finished(Coroutine done)
        {
            foreach (var c in s_coroutines.ToList())
                if (c.WaitsOn(done)) c.Advance();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_coroutines.ToList())
            {
                if (c.m_done) continue;
                if (endOfFrame) { if (c.m_endOfFrame) c.Advance(); }
                else if (c.Ready) c.Advance();
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            var due = s_destroy.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) s_destroy.Remove(p);
            foreach (var p in due) Scene.DestroyNow(p.Key);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static void ForgetInvokes(List<GameObject> objects)
        {
            s_invokes.RemoveAll(i => objects.Contains(i.owner.m_gameObject));
            s_destroy.RemoveAll(p => p.Key.m_destroyed);
        }

        static void RunInvokes()
        {
            foreach (var i in s_invokes.Where(i => i.time <= Time.time).ToList())
            {
                if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.time += i.repeat; else s_invokes.Remove(i);
                Messages.Call(i.owner, i.method);
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, which averages deltaTime over recent frames, this gives the latest
        /// deltaTime unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// Equals time and never resets, unlike Unity, where it counts from the last scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// Set only once a frame in Advance and scaled by FrameLoop.Speed, unlike Unity, which
        /// reads the real clock anew on every call.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Equals time here, unlike Unity, where it moves in fixedDeltaTime steps. Step never runs
        /// FixedUpdate, so fixedDeltaTime is only stored.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Stored and never read, unlike Unity, where a value above zero makes time advance by a
        /// fixed step per frame.
        /// </summary>
        public static int captureFramerate { get; set; }

        internal static void Advance(float dt, float real)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup = real;
        }
    }
}
