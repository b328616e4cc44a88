// Stand-in for the Unity engine (UnityEngine): QualitySettings, SystemInfo, Resources, AsyncOperation, WWW, SceneManagement. Not Unity's code; written from what the game calls.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level = 5;
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "RaftHost"; } }
    }

    public class AsyncOperation : CustomYieldInstruction
    {
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    // Reads a local path or file: URL at once; other schemes give an error. Done at once, so `yield return www` waits one frame.
    public class WWW : CustomYieldInstruction
    {
        public string error { get; private set; }
        Texture2D tex;

        public WWW(string url)
        {
            try
            {
                string path = url;
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = new Uri(url).LocalPath;
                else if (Regex.IsMatch(url, "^[A-Za-z][A-Za-z0-9+.-]+:")) throw new NotSupportedException("Unsupported URL scheme: " + url);
                File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public Texture2D texture
        {
            get
            {
                if (tex == null) tex = new Texture2D(8, 8);
                return tex;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is used by the game (a using directive).
    public static class SceneManager
    {
    }
}
