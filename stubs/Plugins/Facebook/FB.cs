// Stand-in for the Facebook SDK: a local user signs in; a feed share is logged and answered as posted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IShareResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete) { IsInitialized = true; onInitComplete?.Invoke(); }
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            callback?.Invoke(new Result { RawResult = "{\"user\":\"local\"}" });
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
                                     Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("Facebook feed: " + linkCaption + " - " + linkDescription + " " + link);
            callback?.Invoke(new Result { RawResult = "{\"id\":\"local_post\"}" });
        }
    }
}
