// Stand-in for Prime31's Twitter plug-in: signs in a local user and posts tweets to the log; no network.
using System;
using UnityEngine;

namespace Prime31
{
    public static class TwitterManager
    {
        public static event Action twitterInitializedEvent;
        public static event Action<string> loginSucceededEvent;
        public static event Action<string> loginFailedEvent;
        public static event Action<object> requestDidFinishEvent;
        public static event Action<string> requestDidFailEvent;
        public static event Action<bool> tweetSheetCompletedEvent;

        internal static void Initialized() { if (twitterInitializedEvent != null) twitterInitializedEvent(); }
        internal static void LoggedIn(string user) { if (loginSucceededEvent != null) loginSucceededEvent(user); }
        internal static void Finished(object result) { if (requestDidFinishEvent != null) requestDidFinishEvent(result); }
    }

    public static class TwitterCombo
    {
        static int posts;

        public static void init(string consumerKey, string consumerSecret) { TwitterManager.Initialized(); }

        /// <summary>
        /// Shows no dialog and always succeeds as the user "local", so loginFailedEvent is never
        /// raised here.
        /// </summary>
        public static void showLoginDialog() { TwitterManager.LoggedIn("local"); }

        public static void postStatusUpdate(string status) { postStatusUpdate(status, null); }

        /// <summary>
        /// Only logs the tweet and never fails, so requestDidFailEvent is never raised.
        /// </summary>
        public static void postStatusUpdate(string status, string pathToImage)
        {
            string id = "local_" + (++posts);
            Debug.Log("Tweet: " + status + (pathToImage == null ? "" : " [" + pathToImage + "]") + " (" + id + ")");
            TwitterManager.Finished(id);
        }
    }

    public static class Utils
    {
        public static void logObject(object obj) { Debug.Log(obj); }
    }
}
