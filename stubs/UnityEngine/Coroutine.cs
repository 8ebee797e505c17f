// Stand-in for Unity's coroutines and yield instructions. A coroutine runs at once up to its first
// yield, then resumes on the frame loop: after Update for null, WaitForSeconds, a nested
// IEnumerator or Coroutine, an AsyncOperation or a CustomYieldInstruction; at the end of the
// frame for WaitForEndOfFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        object m_wait;
        float m_resumeTime;
        int m_lastFrame;
        internal bool m_endOfFrame;

        Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            owner.m_coroutines.Add(c);
            FrameLoop.s_coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            if (m_done) return;
            m_done = true;
            m_owner.m_coroutines.Remove(this);
            FrameLoop.s_coroutines.Remove(this);
        }

        // Runs the routine to its next yield and records what it waits for.
        internal void Advance()
        {
            m_lastFrame = Time.frameCount;
            m_wait = null;
            m_endOfFrame = false;
            bool more;
            try { more = m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, m_owner); more = false; }
            if (m_done) return;
            if (!more) { Stop(); FrameLoop.Finished(this); return; }
            var y = m_routine.Current;
            switch (y)
            {
                case WaitForSeconds w: m_resumeTime = Time.time + w.m_Seconds; m_wait = w; break;
                case WaitForSecondsRealtime w: m_resumeTime = Time.realtimeSinceStartup + w.waitTime; m_wait = w; break;
                case WaitForEndOfFrame _: m_endOfFrame = true; break;
                case Coroutine co: m_wait = co; break;
                case CustomYieldInstruction cy: m_wait = cy; break;
                case AsyncOperation op: m_wait = op; break;
                case IEnumerator nested: m_wait = m_owner.m_gameObject != null && m_owner.m_gameObject.activeInHierarchy ? Start(m_owner, nested) : null; break;
                default: m_wait = null; break;
            }
        }

        internal bool Ready
        {
            get
            {
                if (m_done || m_endOfFrame || m_lastFrame == Time.frameCount) return false;
                switch (m_wait)
                {
                    case null: return true;
                    case WaitForSeconds _: return Time.time >= m_resumeTime;
                    case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= m_resumeTime;
                    case Coroutine co: return co.m_done;
                    case CustomYieldInstruction cy: return !cy.keepWaiting;
                    case AsyncOperation op: return op.isDone;
                    default: return true;
                }
            }
        }

        internal bool WaitsOn(Coroutine other) { return !m_done && ReferenceEquals(m_wait, other); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Yielding this takes the default case in Coroutine.Advance, so the routine resumes after the
    /// next Update, unlike Unity, which resumes it after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float m_end = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_end < 0f) m_end = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < m_end;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_isDone = () => true;
        internal Func<float> m_progress;
        public bool isDone { get { return m_isDone(); } }
        public float progress { get { return m_progress != null ? m_progress() : (isDone ? 1f : 0f); } }
        public int priority { get; set; }
        /// <summary>
        /// Setting this to false changes nothing here, and progress is 1 or 0 unless m_progress is
        /// set; in Unity a scene load held this way stops near 0.9 progress and does not finish.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Adding a handler calls it at once, whether or not isDone is true, and removing one does
        /// nothing; Unity calls it when the operation completes, or at once if it already has.
        /// </summary>
        public event Action<AsyncOperation> completed { add { value(this); } remove { } }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_asset;
        internal Object[] m_all;
        public Object asset { get { return m_asset; } }
        public Object[] allAssets { get { return m_all ?? (m_asset == null ? new Object[0] : new[] { m_asset }); } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_bundle;
        public AssetBundle assetBundle { get { return m_bundle; } }
    }
}
