// Stand-in for the Unity engine (UnityEngine): Time, Random, PlayerPrefs, Application, Debug, Input, KeyCode, Touch. Not Unity's code; written from what the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, real;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup => (float)real;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Each frame counts as exactly 1/60 s scaled by timeScale, and real time as 1/60 s,
        /// however long the host takes; Unity measures each frame's actual duration.
        /// </summary>
        internal static void StubAdvance()
        {
            frameCount++;
            deltaTime = 1f / 60f * timeScale;
            timeD += deltaTime;
            real += 1.0 / 60.0;
        }
        internal static void StubReset() { timeD = real = 0; timeScale = 1f; deltaTime = 0; frameCount = 0; }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed makes every run draw the same numbers, whereas Unity seeds its generator
        /// differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(12345);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float RandomRange(float min, float max) => Range(min, max);
        public static int RandomRange(int min, int max) => Range(min, max);
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> cache;
        static string file;
        static readonly CultureInfo CI = CultureInfo.InvariantCulture;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, object>();
                file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string v = Regex.Unescape(p[2]);
                        cache[Regex.Unescape(p[0])] = p[1] == "i" ? int.Parse(v, CI) : p[1] == "f" ? float.Parse(v, CI) : (object)v;
                    }
                return cache;
            }
        }
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        /// <summary>
        /// Every Set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
                sb.Append(Esc(kv.Key)).Append('\t').Append(kv.Value is int ? "i" : kv.Value is float ? "f" : "s").Append('\t')
                  .Append(Esc(kv.Value is float f ? f.ToString("R", CI) : Convert.ToString(kv.Value, CI))).Append('\n');
            File.WriteAllText(file, sb.ToString());
        }
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
    }

    public static class Application
    {
        public static string StubLastOpenedURL;
        public static bool StubQuitRequested;
        /// <summary>
        /// The version is fixed at 1.0 rather than read from the build.
        /// </summary>
        public static string version => "1.0";
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("RAFT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "raft-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void OpenURL(string url) => StubLastOpenedURL = url;
        /// <summary>
        /// Quit only sets a flag and sends OnApplicationQuit, so the host keeps running, unlike a
        /// Unity player, which closes.
        /// </summary>
        public static void Quit() { StubQuitRequested = true; StubPlayer.SendToAll("OnApplicationQuit"); }
    }

    public static class Debug
    {
        static string Str(object m) => m?.ToString() ?? "Null";
        public static void Log(object message) => StubPlayer.Log(Str(message));
        public static void LogError(object message) => StubPlayer.Log("Error: " + Str(message));
        public static void LogException(Exception exception) => StubPlayer.Log("Exception: " + exception);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly bool[] mDown = new bool[3], mUp = new bool[3];
        public static readonly List<Touch> StubTouches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => mDown[button];
        public static bool GetMouseButtonUp(int button) => mUp[button];
        public static Touch[] touches => StubTouches.ToArray();
        public static int touchCount => StubTouches.Count;

        public static void StubPressKey(KeyCode key) => down.Add(key);
        public static void StubMouseButton(int button, bool isDown) { if (isDown) mDown[button] = true; else mUp[button] = true; }
        public static void StubEndFrame() { down.Clear(); Array.Clear(mDown); Array.Clear(mUp); }
        internal static void StubReset() { StubEndFrame(); mousePosition = Vector3.zero; StubTouches.Clear(); }
    }

    public enum KeyCode
    {
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }
}
