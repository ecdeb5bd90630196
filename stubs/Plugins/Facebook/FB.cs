// Stand-in for the Facebook SDK (FB): signs in a local user and posts shares to the log; no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IShareResult : IResult { string PostId { get; } }

    class Result : ILoginResult, IShareResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public string PostId { get; set; }
    }

    public static class FB
    {
        static int posts;
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        /// <summary>
        /// Always signs in at once, with no dialog and no network, so Error and Cancelled stay
        /// unset; the real SDK shows a login dialog that the player can cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            IsLoggedIn = true;
            if (callback != null) callback(new Result { RawResult = "{\"user_id\":\"local\"}" });
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, Action<IShareResult> callback)
        {
            string id = "local_" + (++posts);
            Debug.Log("Facebook feed: " + linkCaption + " " + link + " (" + id + ")");
            if (callback != null) callback(new Result { PostId = id, RawResult = "{\"id\":\"" + id + "\"}" });
        }
    }
}
