// Stand-in for the Facebook SDK (Facebook.Unity): dialogs answer at once, closed unless a test sets a result. Not Facebook's code; written from what the game calls.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
    }

    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { IEnumerable<string> To { get; } }

    public class StubFBResult : IShareResult, IAppRequestResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IEnumerable<string> To { get; set; }
    }

    public static class FB
    {
        public static IShareResult StubShareResult;
        public static IAppRequestResult StubAppRequestResult;

        static StubFBResult Closed() => new StubFBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };

        /// <summary>
        /// FeedShare and AppRequest ignore every argument but the callback, while the real SDK
        /// builds its dialog from them.
        /// </summary>
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            if (callback != null) callback(StubShareResult ?? Closed());
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            if (callback != null) callback(StubAppRequestResult ?? Closed());
        }
    }
}
