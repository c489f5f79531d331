/*
 * Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and for UnityEditor.Events'
 * AddPersistentListener, with which a host adds a listener the inspector's way: persistent
 * listeners are the ones GetPersistentEventCount counts and Instantiate copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        internal List<Delegate> persistent = new List<Delegate>();
        internal List<Delegate> listeners = new List<Delegate>();

        public int GetPersistentEventCount() { return persistent.Count; }

        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(d => d.Target is Object o && map.TryGetValue(o, out Object target)
                ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d).ToList();
            copy.listeners = new List<Delegate>();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in persistent.Concat(listeners).ToArray())
                if (!(call.Target is Object o) || o) call();
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        /// <summary>
        /// Any delegate is added as given here; Unity throws an ArgumentException when the call's
        /// target is not a UnityEngine.Object or the method is static.
        /// </summary>
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.persistent.Add(call); }
    }
}
