// Stand-in for Unity's UI package (UnityEngine.Events): UnityEvent, UnityAction. Not Unity's code; written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        // A call set up in the editor with an object as its argument: Instantiate points the argument at the clone's own.
        public void AddObjectPersistentListener<T>(UnityAction<T> call, T argument) where T : Object { persistentCalls.Add(new PersistentCall { call = call, argument = argument }); }
        public void Invoke()
        {
            foreach (var p in persistentCalls.ToArray()) p.call.DynamicInvoke(p.argument);
            foreach (var c in calls.ToArray()) c();
        }
    }

    [Serializable]
    class PersistentCall
    {
        public Delegate call;
        public Object argument;
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}
