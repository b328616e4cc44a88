// Stand-in for the Unity engine (UnityEngine): Object and GameObject. Not Unity's code; written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string m_name;
        internal bool destroyed;

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object ? ReferenceEquals(this, o) : o == null && destroyed;
        public override int GetHashCode() => id;
        internal Object StubCopy() { var o = (Object)MemberwiseClone(); o.id = ++nextId; o.name = name + "(Clone)"; return o; }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (object)a == b || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static T Instantiate<T>(T original) where T : Object => StubPlayer.Clone(original);
        public static void Destroy(Object obj) => StubPlayer.QueueDestroy(obj);

        public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in StubPlayer.all)
                if (g.InScene && g.activeInHierarchy)
                    foreach (var c in g.comps)
                        if (c is T t) r.Add(t);
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool asset;
        bool activeSelfFlag = true;
        public Transform transform { get; private set; }
        public int layer;
        public string tag = "Untagged";
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            SetTransform(new Transform());
            StubPlayer.all.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal bool InScene => !asset && !destroyed;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get { for (var t = transform; (object)t != null; t = t.parentT) if (!t.gameObject.activeSelfFlag) return false; return true; }
        }
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        /// <summary>
        /// An undefined tag just gives false here, unlike Unity, which reports an error.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            StubPlayer.Refresh(this);
        }
        internal void SetActiveRaw(bool v) => activeSelfFlag = v;

        internal void SetTransform(Transform t)
        {
            var old = transform;
            t.gameObject = this;
            transform = t;
            if ((object)old == null) { comps.Insert(0, t); return; }
            comps[comps.IndexOf(old)] = t;
            t.Replace(old);
            old.destroyed = true;
        }

        internal Component Attach(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform)) SetTransform((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            var c = Attach(type);
            if (c is MonoBehaviour mb) StubPlayer.Apply(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component[] GetComponents(Type type) => comps.FindAll(type.IsInstanceOfType).ToArray();
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in comps) if (c is T t) r.Add(t); return r.ToArray(); }
        /// <summary>
        /// includeInactive is ignored, so inactive children and their components are always
        /// collected, unlike Unity.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(transform, r);
            return r.ToArray();
        }
        static void Collect<T>(Transform t, List<T> r)
        {
            foreach (var c in t.gameObject.comps) if (c is T x) r.Add(x);
            foreach (var ch in t.children) Collect(ch, r);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool got = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) got |= StubPlayer.Send(mb, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, while Unity also takes a path with slashes.
            foreach (var g in StubPlayer.all)
                if (g.InScene && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }
}
