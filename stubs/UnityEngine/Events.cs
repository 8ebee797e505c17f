// Stand-in for UnityEngine.Events: UnityEvent holds its listeners and calls them on Invoke.
// Listeners added at run time are not serialized, so Instantiate does not copy them; the calls set
// in the inspector (a method of an object, no argument) are, and run first.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call set in the inspector: a method of an object.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public abstract void RemoveAllListeners();
        internal void AddPersistentCall(Object target, string method) { m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method }); }

        protected void InvokePersistent()
        {
            foreach (var p in m_PersistentCalls.ToArray())
            {
                if (Object.IsNull(p.m_Target)) continue;
                // Only instance methods with no parameters are found, and a missing one is skipped
                // silently; Unity's inspector calls can also take one argument.
                var m = p.m_Target.GetType().GetMethod(p.m_MethodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try { if (m != null) m.Invoke(p.m_Target, null); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_calls = new List<UnityAction>();
        List<UnityAction> Calls { get { return m_calls ?? (m_calls = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void RemoveListener(UnityAction call) { Calls.Remove(call); }
        public override void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (var c in Calls.ToArray()) c(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        List<UnityAction<T0>> Calls { get { return m_calls ?? (m_calls = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
        public override void RemoveAllListeners() { Calls.Clear(); }
        /// <summary>
        /// Calls set in the inspector are never run here, unlike Unity, which invokes them before
        /// the runtime listeners; the same holds for the two-argument event.
        /// </summary>
        public void Invoke(T0 arg0) { foreach (var c in Calls.ToArray()) c(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0, T1>> m_calls = new List<UnityAction<T0, T1>>();
        List<UnityAction<T0, T1>> Calls { get { return m_calls ?? (m_calls = new List<UnityAction<T0, T1>>()); } }
        public void AddListener(UnityAction<T0, T1> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Calls.Remove(call); }
        public override void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls.ToArray()) c(arg0, arg1); }
    }
}
