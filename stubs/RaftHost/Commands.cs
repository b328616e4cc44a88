// Stand-in for a person's hands on the Unity player (not Unity's code): the host's commands call, set, get, frames, key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class HostCommands
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
    static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    static readonly Assembly[] Assemblies = { typeof(CoreGameplay).Assembly, typeof(GameObject).Assembly, typeof(Text).Assembly, typeof(UnityEngine.Advertisements.Advertisement).Assembly, typeof(HostCommands).Assembly };
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

    readonly TextWriter output;
    public readonly List<string> Notifications = new List<string>();

    public HostCommands(TextWriter output) { this.output = output; }

    // One command line; an error prints one line and the host goes on.
    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line[0] == '#') return;
        try { Exec(line); }
        catch (Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            output.WriteLine("error: " + e.Message);
        }
        Check();
    }

    void Exec(string line)
    {
        string cmd = Token(line, out string rest);
        switch (cmd)
        {
            case "frames":
                for (int n = int.Parse(rest, CI); n > 0; n--) { StubPlayer.Frame(); Check(); }
                break;
            case "key":
                Input.StubPressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "get":
                output.WriteLine(Show(Walk(rest).Last().value));
                break;
            case "set":
                {
                    var steps = NoBillingSwitch(Walk(Token(rest, out string value)));
                    var last = steps.Last();
                    if (last.type == null) throw new Exception("can't set " + rest);
                    last.value = Parse(value, last.type);
                    for (int i = steps.Count - 1; i > 0 && (i == steps.Count - 1 || steps[i].value is ValueType); i--) Put(steps[i]);
                    // typing into a field ends with enter
                    if (last.holder is InputField field && last.member.Name == "text") field.onEndEdit.Invoke(field.text);
                    break;
                }
            case "call":
                Call(Token(rest, out string args), args);
                break;
            default:
                throw new Exception("unknown command '" + cmd + "' (call, set, get, frames, key)");
        }
    }

    // Prints each text the notification boxes show, the same text again too. A show fades the text in at once
    // (NotificationText alpha 1, SharkDestroyingNotif alpha 1 then a fade to 0): after each look the host leaves
    // a mark of its own in the alpha (0.999 / 0.001), so the next show is seen even with the same text.
    public void Check()
    {
        var ui = UIGamePlayMain.Singleton;
        if (ui == null) return;
        Look(ui.NotificationText, 1f, 0.999f);
        Look(ui.SharkDestroyingNotif, 0f, 0.001f);
    }

    void Look(Text t, float shown, float mark)
    {
        if (t == null || string.IsNullOrEmpty(t.text) || t.canvasRenderer.GetAlpha() != shown) return;
        Notifications.Add(t.text);
        output.WriteLine("notification: " + t.text);
        t.canvasRenderer.SetAlpha(mark);
    }

    // ---------------------------------------------------------------- paths

    class Step { public object holder, value; public MemberInfo member; public int index = -1; public Type type; }

    // Type, Type[label] or Type[label#n], then .member or .member[i] steps; a type without a scene object gives its statics.
    List<Step> Walk(string path)
    {
        var segs = Split(path);
        string name = Ref(segs[0], out string label, out int index);
        Type type = FindType(name) ?? throw new Exception("unknown type " + name);
        object cur = null;
        if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
        {
            cur = RaftScene.Find(type, label, index);
            if (cur == null && (label != null || index != 1)) throw new Exception("no " + segs[0] + " in the scene");
        }
        var steps = new List<Step> { new Step { value = cur } };
        Type stat = cur == null ? type : null;
        for (int i = 1; i < segs.Count; i++)
        {
            string seg = segs[i];
            int b = seg.IndexOf('['), at = -1;
            if (b > 0) { at = int.Parse(seg.Substring(b + 1, seg.Length - b - 2), CI); seg = seg.Substring(0, b); }
            if (cur == null && stat == null) throw new Exception(segs[i - 1] + " is null");
            var m = Member(cur?.GetType() ?? stat, seg);
            if (cur == null && !IsStatic(m)) throw new Exception("no " + type.Name + " in the scene");
            var s = new Step { holder = cur, member = m };
            s.value = m is FieldInfo f ? f.GetValue(cur) : m is PropertyInfo p ? p.GetValue(cur) : ((MethodInfo)m).Invoke(cur, null);
            s.type = m is FieldInfo f2 ? f2.FieldType : m is PropertyInfo p2 && p2.CanWrite ? p2.PropertyType : null;
            steps.Add(s);
            if (at >= 0)
            {
                var list = s.value as IList ?? throw new Exception(seg + " is not a list");
                steps.Add(s = new Step { holder = list, index = at, value = list[at], type = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(object) });
            }
            cur = s.value; stat = null;
        }
        return steps;
    }

    // Only a test's own call makes the billing stand-in pay: no command sets or calls its test switches.
    static List<Step> NoBillingSwitch(List<Step> steps)
    {
        if (steps.Any(s => s.member?.DeclaringType == typeof(UnityEngine.Purchasing.UnityPurchasing)))
            throw new Exception("the billing stand-in's test switches (UnityPurchasing.StubPay, StubOwned) are for tests only");
        return steps;
    }

    static void Put(Step s)
    {
        if (s.index >= 0) ((IList)s.holder)[s.index] = s.value;
        else if (s.member is FieldInfo f) f.SetValue(s.holder, s.value);
        else if (s.member is PropertyInfo p && p.CanWrite) p.SetValue(s.holder, s.value);
    }

    static bool IsStatic(MemberInfo m) => m is FieldInfo f ? f.IsStatic : m is PropertyInfo p ? p.GetMethod.IsStatic : ((MethodInfo)m).IsStatic;

    static MemberInfo Member(Type t, string name)
    {
        for (var x = t; x != null; x = x.BaseType)
        {
            MemberInfo m = x.GetField(name, All) ?? (MemberInfo)x.GetProperties(All).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)
                ?? x.GetMethods(All).FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == 0 && mi.ReturnType != typeof(void));
            if (m != null) return m;
        }
        throw new Exception(t.Name + " has no member " + name);
    }

    // ---------------------------------------------------------------- call

    void Call(string path, string args)
    {
        var segs = Split(path);
        if (segs.Count < 2) throw new Exception("call Type.Method args");
        var steps = NoBillingSwitch(Walk(string.Join(".", segs.Take(segs.Count - 1))));
        object target = steps.Last().value;
        Type type = target?.GetType() ?? (steps.Count == 1 ? FindType(Ref(segs[0], out _, out _)) : throw new Exception(segs[segs.Count - 2] + " is null"));
        string name = segs.Last();
        var methods = new List<MethodInfo>();
        for (var x = type; x != null; x = x.BaseType) methods.AddRange(x.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition && (target != null || m.IsStatic)));
        if (methods.Count == 0) throw new Exception(type.Name + " has no method " + name + (target == null ? " (and no object in the scene)" : ""));
        Exception why = null;
        foreach (var m in methods.OrderBy(m => m.IsPublic ? 0 : 1))
        {
            object[] a;
            try { a = Bind(m.GetParameters(), args); }
            catch (Exception e) { why = e; continue; }
            if (a == null) continue;
            object r = m.Invoke(m.IsStatic ? null : target, a);
            if (m.ReturnType != typeof(void)) output.WriteLine(Show(r));
            return;
        }
        throw new Exception("no " + type.Name + "." + name + " takes '" + args + "'" + (why != null ? ": " + why.Message : ""));
    }

    // Arguments by parameter: one token each (quotes and [..] kept together); a last string parameter takes the rest of the line.
    static object[] Bind(ParameterInfo[] ps, string args)
    {
        var r = new object[ps.Length];
        string rest = args.Trim();
        for (int i = 0; i < ps.Length; i++)
        {
            var t = ps[i].ParameterType;
            if (rest.Length == 0 && t != typeof(string))
            {
                if (!ps[i].HasDefaultValue) return null;
                r[i] = ps[i].DefaultValue;
                continue;
            }
            string tok;
            if (t == typeof(string) && i == ps.Length - 1) { tok = rest; rest = ""; }
            else tok = Token(rest, out rest);
            r[i] = Parse(tok, t);
        }
        return rest.Length == 0 ? r : null;
    }

    // ---------------------------------------------------------------- values

    static object Parse(string s, Type t)
    {
        s = s.Trim();
        if (t == typeof(string)) return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        if (s == "null" && !t.IsValueType) return null;
        if (Nullable.GetUnderlyingType(t) is Type u) t = u;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(bool)) return bool.Parse(s);
        if (t.IsPrimitive) return Convert.ChangeType(s, t, CI);
        float[] f = t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Quaternion) ? Floats(s) : null;
        if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
        if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
        if (t == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
        if (t == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
        if (typeof(BaseEventData).IsAssignableFrom(t))
        {
            var parts = s.Split(';');
            var mp = Input.mousePosition;
            // Unlike an event that Unity's input module builds from real input, this
            // PointerEventData has only position and, if given, delta set. Its button, click count
            // and raycast data keep their defaults.
            var e = new PointerEventData(EventSystem.current) { position = parts[0].Length > 0 ? (Vector2)Parse(parts[0], typeof(Vector2)) : new Vector2(mp.x, mp.y) };
            if (parts.Length > 1) e.delta = (Vector2)Parse(parts[1], typeof(Vector2));
            return e;
        }
        if (typeof(Object).IsAssignableFrom(t))
        {
            string name = Ref(s, out string label, out int index);
            Type rt = t;
            if (s.Contains("[")) { if (name.Length > 0) rt = FindType(name) ?? throw new Exception("unknown type " + name); }
            else if (FindType(s) is Type named && t.IsAssignableFrom(named)) rt = named;
            else label = Parse(s, typeof(string)) as string;
            if (!t.IsAssignableFrom(rt)) throw new Exception(rt.Name + " is not a " + t.Name);
            return RaftScene.Find(rt, label, index) ?? throw new Exception("no " + s + " in the scene");
        }
        if (t.IsValueType && s.StartsWith("{"))
        {
            object v = Activator.CreateInstance(t);
            foreach (var kv in System.Text.RegularExpressions.Regex.Split(s.Trim('{', '}'), @",\s*(?=\w+=)"))
            {
                var fi = t.GetField(kv.Substring(0, kv.IndexOf('='))) ?? throw new Exception(t.Name + " has no field " + kv);
                fi.SetValue(v, Parse(kv.Substring(kv.IndexOf('=') + 1), fi.FieldType));
            }
            return v;
        }
        throw new Exception("can't read a " + t.Name + " from '" + s + "'");
    }

    static float[] Floats(string s) => s.Trim('(', ')').Split(',').Select(x => float.Parse(x.Trim(), CI)).ToArray();

    public static string Show(object v)
    {
        switch (v)
        {
            case null: return "null";
            case string s: return s;
            case Object o: return !o ? "null" : (string.IsNullOrEmpty(o.name) ? o.GetType().Name : o.name) + (RaftScene.Label(o) is string l ? "[" + l + "]" : "");
            case Vector2 a: return F(a.x) + "," + F(a.y);
            case Vector3 a: return F(a.x) + "," + F(a.y) + "," + F(a.z);
            case Quaternion q: return Show(q.eulerAngles);
            case Color c: return F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a);
            case float x: return F(x);
            case IFormattable x: return x.ToString(null, CI);
            case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
        }
        var t = v.GetType();
        if (v.ToString() != t.ToString()) return v.ToString();
        return "{" + string.Join(", ", t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Show(f.GetValue(v)))) + "}";
    }

    static string F(float x) => x.ToString("0.###", CI);

    // ---------------------------------------------------------------- syntax

    static string Token(string s, out string rest)
    {
        s = s.TrimStart();
        int depth = 0, i = 0;
        bool quoted = false;
        for (; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"') quoted = !quoted;
            else if (!quoted && c == '[') depth++;
            else if (!quoted && c == ']') depth--;
            else if (!quoted && depth == 0 && char.IsWhiteSpace(c)) break;
        }
        rest = s.Substring(i).Trim();
        return s.Substring(0, i);
    }

    static List<string> Split(string path)
    {
        var r = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i < path.Length; i++)
        {
            if (path[i] == '[') depth++;
            else if (path[i] == ']') depth--;
            else if (path[i] == '.' && depth == 0) { r.Add(path.Substring(start, i - start)); start = i + 1; }
        }
        r.Add(path.Substring(start));
        return r;
    }

    // "Type[label#n]" → Type, label, n (n from 1; "Type[#n]" is the n-th of all).
    static string Ref(string s, out string label, out int index)
    {
        label = null; index = 1;
        int b = s.IndexOf('[');
        if (b < 0) return s;
        label = s.Substring(b + 1, Math.Max(0, s.LastIndexOf(']') - b - 1));
        int h = label.LastIndexOf('#');
        if (h >= 0 && int.TryParse(label.Substring(h + 1), NumberStyles.None, CI, out int n)) { index = n; label = label.Substring(0, h); }
        if (label.Length == 0) label = null;
        return s.Substring(0, b);
    }

    static Type FindType(string name)
    {
        if (types.TryGetValue(name, out var t)) return t;
        foreach (var a in Assemblies)
        {
            t = a.GetTypes().FirstOrDefault(x => (x.Name == name || x.FullName == name) && !x.IsGenericTypeDefinition && !x.Name.StartsWith("<"));
            if (t != null) break;
        }
        return types[name] = t;
    }
}
