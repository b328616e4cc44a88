// Stand-in for Unity Ads (UnityEngine.Advertisements). Not Unity's code; written from what the game calls.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult StubResult = ShowResult.Finished;
        public static int StubShowCount;
        public static string StubLastZone;

        public static void Show(string zone, ShowOptions options)
        {
            StubShowCount++;
            StubLastZone = zone;
            if (options != null && options.resultCallback != null) options.resultCallback(StubResult);
        }
    }
}
