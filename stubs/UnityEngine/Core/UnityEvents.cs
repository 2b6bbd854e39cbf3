// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> _listeners = new List<Delegate>();
        public void RemoveAllListeners() => _listeners.Clear();
        /// <summary>
        /// Always 0 in this stub, which has no persistent listeners; Unity counts the listeners set
        /// up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        /// <summary>A copy for Instantiate: runtime listeners are not serialized, so the copy has none.</summary>
        internal UnityEventBase CloneWithoutRuntimeListeners() => (UnityEventBase)Activator.CreateInstance(GetType());
        protected void Fire(params object[] args)
        {
            foreach (var d in _listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => _listeners.Add(call);
        /// <summary>
        /// Removes only the first equal delegate here, while Unity removes every runtime listener
        /// with that target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void Invoke() => Fire();
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0) => Fire(arg0);
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Fire(arg0, arg1);
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Fire(arg0, arg1, arg2);
    }
}
