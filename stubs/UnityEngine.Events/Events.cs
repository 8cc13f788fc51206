// Stand-in for Unity's events (UnityEngine.Events): listener lists invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added in code are kept here; Unity's UnityEvent also calls the persistent
        /// listeners set in the Inspector.
        /// </summary>
        [NonSerialized] List<Delegate> calls;
        protected List<Delegate> Calls { get { return calls ?? (calls = new List<Delegate>()); } }
        protected Delegate[] Snapshot() { return Calls.ToArray(); } // listeners added during Invoke wait for the next one
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void Invoke() { foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }
}
