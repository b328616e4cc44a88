// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour, coroutine yields, attributes. Not Unity's code; written from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        public bool enabled
        {
            get => enabledSelf;
            set { if (enabledSelf == value) return; enabledSelf = value; if (this is MonoBehaviour mb) StubPlayer.Apply(mb); }
        }
        public bool isActiveAndEnabled => enabledSelf && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started, queued;
        internal Action upd, late, gui;

        public void Invoke(string methodName, float time) => StubPlayer.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => StubPlayer.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => StubPlayer.invokes.ForEach(v => { if (v.mb == this && v.name == methodName) v.dead = true; });
        public Coroutine StartCoroutine(IEnumerator routine) => StubPlayer.StartCoroutine(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public object Current => null;
        /// <summary>
        /// Never keeps waiting, because there is no keepWaiting here, unlike Unity, where MoveNext
        /// returns it.
        /// </summary>
        public bool MoveNext() => false;
        public virtual void Reset() { }
    }
}
