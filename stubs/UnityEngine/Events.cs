// Stand-in for UnityEngine.Events: UnityEvent holds its listeners and calls them on Invoke.
// Listeners added at run time are not serialized, so Instantiate does not copy them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount() { return 0; }
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_calls = new List<UnityAction>();
        List<UnityAction> Calls { get { return m_calls ?? (m_calls = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void RemoveListener(UnityAction call) { Calls.Remove(call); }
        public override void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke() { foreach (var c in Calls.ToArray()) c(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        List<UnityAction<T0>> Calls { get { return m_calls ?? (m_calls = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
        public override void RemoveAllListeners() { Calls.Clear(); }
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
