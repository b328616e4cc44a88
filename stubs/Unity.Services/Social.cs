// Stand-in for Game Center (UnityEngine.Social, UnityEngine.SocialPlatforms): a local user who signs in and keeps what is reported. Not Unity's code; written from what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static List<string> StubReportedAchievements = new List<string>();
        public static Dictionary<string, double> StubAchievements = new Dictionary<string, double>();
        public static Dictionary<string, long> StubScores = new Dictionary<string, long>();
        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser => user;

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            // Calls back before returning, where Game Center loads the list later.
            callback(StubAchievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
        }

        public static void ReportProgress(string id, double progress, Action<bool> callback)
        {
            StubReportedAchievements.Add(id);
            StubAchievements[id] = progress;
            if (callback != null) callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            StubScores[board] = score;
            if (callback != null) callback(true);
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            /// <summary>
            /// Always succeeds and calls back before returning, unlike Game Center, where sign-in
            /// can fail and the callback comes later.
            /// </summary>
            public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed => percentCompleted >= 100;
        }
    }
}
