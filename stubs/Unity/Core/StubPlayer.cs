// Stand-in for the Unity player loop (not a Unity API): the host's handle to reset the world and run frames; scene registry, lifecycle, messages, invokes, coroutines, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class StubPlayer
    {
        internal sealed class Inv { public MonoBehaviour mb; public string name; public double at; public float rate; public bool dead; }

        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static event Action<string> OnLog;
        public static bool Quiet;
        static readonly object logLock = new object();
        internal static void Log(string line) { lock (logLock) { OnLog?.Invoke(line); if (!Quiet) Console.WriteLine(line); } }

        public static void Reset()
        {
            foreach (var g in all) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            all.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); startQueue.Clear(); destroyQueue.Clear();
            // Every reset seeds Random with the same fixed value, so runs repeat; Unity seeds it
            // differently on each start.
            Time.StubReset(); Input.StubReset(); PlayerPrefs.cache = null; Random.InitState(12345);
            Application.StubQuitRequested = false; Application.StubLastOpenedURL = null;
            Physics.StubResetHook();
        }

        public static void Frame()
        {
            Time.StubAdvance();
            while (startQueue.Count > 0)
            {
                var q = startQueue.ToArray();
                startQueue.Clear();
                foreach (var mb in q)
                {
                    mb.queued = false;
                    if (!mb.live || mb.started) continue;
                    mb.started = true;
                    // Only Update, LateUpdate and OnGUI are hooked. This loop never calls
                    // FixedUpdate, while Unity calls it on its fixed timestep.
                    mb.upd = Hook(mb, "Update"); mb.late = Hook(mb, "LateUpdate"); mb.gui = Hook(mb, "OnGUI");
                    Send(mb, "Start", null);
                }
            }
            // Physics steps exactly once per frame, before Update. Unity steps it on a fixed
            // timestep, zero or more times per frame, inside the fixed-update loop.
            try { Physics.StubStepHook(); } catch (Exception e) { Debug.LogException(e); }
            int n = behaviours.Count;
            for (int i = 0; i < n && i < behaviours.Count; i++) { var mb = behaviours[i]; if (mb.live && mb.upd != null) try { mb.upd(); } catch (Exception e) { Debug.LogException(e); } }
            RunInvokes();
            RunCoroutines();
            for (int i = 0; i < n && i < behaviours.Count; i++) { var mb = behaviours[i]; if (mb.live && mb.late != null) try { mb.late(); } catch (Exception e) { Debug.LogException(e); } }
            // OnGUI runs once per frame here, while Unity calls it several times per frame, once
            // for each GUI event such as layout and repaint.
            for (int i = 0; i < n && i < behaviours.Count; i++) { var mb = behaviours[i]; if (mb.live && mb.gui != null) try { mb.gui(); } catch (Exception e) { Debug.LogException(e); } }
            Input.StubEndFrame();
            for (int i = 0; i < destroyQueue.Count; i++) Kill(destroyQueue[i]);
            destroyQueue.Clear();
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        public static void MarkAsPrefab(GameObject root) { Mark(root.transform); Refresh(root); }
        static void Mark(Transform t) { t.gameObject.asset = true; foreach (var c in t.children) Mark(c); }

        // Lifecycle: brings each MonoBehaviour of the hierarchy in line with its object's active state.
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb) Apply(mb);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void Apply(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (mb.destroyed || go == null) return;
            if (!mb.awoken && go.InScene && go.activeInHierarchy)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Send(mb, "Awake", null);
            }
            bool want = !mb.destroyed && mb.enabledSelf && go.InScene && go.activeInHierarchy;
            if (want == mb.live) return;
            mb.live = want;
            if (want && !mb.started && !mb.queued) { mb.queued = true; startQueue.Add(mb); }
            Send(mb, want ? "OnEnable" : "OnDisable", null);
        }

        // Messages: found by name (public or not, in the class or a base class), cached per type.
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static MethodInfo Method(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var best)) return best;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
                foreach (var m in t.GetMethods(Members))
                {
                    int n = m.Name == name && !m.IsGenericMethodDefinition ? m.GetParameters().Length : 9;
                    if (n == (withArg ? 1 : 0)) { best = m; break; }
                    if (n <= 1 && best == null) best = m;
                }
            return methods[(type, name, withArg)] = best;
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            var m = Method(mb.GetType(), name, arg != null);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static Action Hook(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name, false);
            return m != null && m.ReturnType == typeof(void) && m.GetParameters().Length == 0 ? (Action)Delegate.CreateDelegate(typeof(Action), mb, m) : null;
        }

        internal static void SendToAll(string name) { foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.gameObject.InScene) Send(mb, name, null); }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) =>
            invokes.Add(new Inv { mb = mb, name = name, at = Time.timeD + time, rate = rate });

        static void RunInvokes()
        {
            for (int i = 0; i < invokes.Count; i++)
            {
                var v = invokes[i];
                if (v.dead || v.at > Time.timeD) continue;
                if (!v.mb) { v.dead = true; continue; }
                if (v.rate > 0) v.at += v.rate; else v.dead = true;
                if (!Send(v.mb, v.name, null)) Debug.LogError("Trying to Invoke method: " + v.mb.GetType().Name + "." + v.name + " couldn't be called.");
            }
            invokes.RemoveAll(v => v.dead);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.InScene || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, frame = Time.frameCount };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); c.done = c.stack.Count == 0; continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine yc && yc.done) continue;
                // A yielded value that is neither an IEnumerator nor an unfinished Coroutine
                // resumes on the next frame, null included and whatever the value asks for. In
                // Unity, a yield instruction such as WaitForSeconds waits for its own condition.
                c.wait = y;
                return;
            }
            foreach (var w in coroutines.ToArray())
                if (w.wait == c && !w.done) { w.wait = null; w.frame = Time.frameCount; Advance(w); }
        }

        static void RunCoroutines()
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                var c = coroutines[i];
                if (c.done || c.frame == Time.frameCount) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.wait is Coroutine o && !o.done) continue;
                c.frame = Time.frameCount;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void QueueDestroy(Object o) { if (o) destroyQueue.Add(o); }

        static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g) { g.transform.Link(null); KillTree(g); }
            else if (o is Component c && !(c is Transform)) { KillComponent(c); c.gameObject.comps.Remove(c); }
            else if (!(o is Transform)) o.destroyed = true;
        }

        static void KillTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) KillComponent(c);
            foreach (var t in g.transform.children.ToArray()) KillTree(t.gameObject);
            g.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Send(mb, "OnDisable", null); }
                if (mb.awoken) Send(mb, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        // Instantiate: clone hierarchy, components and their serialized fields, references into the hierarchy remapped.
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return (T)original.StubCopy();
            var map = new Dictionary<Object, Object>();
            var root = Copy(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform))
                {
                    CopyFields(sc, kv.Value, map, 0);
                    if (sc is Behaviour b) ((Behaviour)kv.Value).enabledSelf = b.enabledSelf;
                }
            root.transform.localPosition = src.transform.position; root.transform.localRotation = src.transform.rotation;
            Refresh(root);
            return (T)map[original];
        }

        static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { layer = s.layer, tag = s.tag };
            g.SetActiveRaw(s.activeSelf);
            if (s.transform.GetType() != typeof(Transform)) g.Attach(s.transform.GetType());
            g.transform.CopyPose(s.transform);
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (var c in s.comps) if (!(c is Transform)) map[c] = g.Attach(c.GetType());
            foreach (var ch in s.transform.children) Copy(ch.gameObject, map).transform.Link(g.transform);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly.GetName().Name.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(Members))
                    if (!f.IsInitOnly && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) l.Add(f);
            }
            return fields[type] = l.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                // Plain delegate fields are copied, and each target that lies in the cloned
                // hierarchy is pointed at its copy. Unity does not serialize plain C# delegates,
                // so its clone keeps only what the constructor or field initializer gives them.
                case Delegate d:
                    Delegate r = null;
                    foreach (var x in d.GetInvocationList())
                        r = Delegate.Combine(r, x.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
                    return r;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) list.Add(CopyValue(x, map, depth));
                return list;
            }
            if (depth < 8 && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                var c = type.GetConstructor(Members & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, c, map, depth + 1);
                return c;
            }
            return v;
        }
    }
}
