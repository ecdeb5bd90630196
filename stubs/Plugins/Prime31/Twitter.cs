// Stand-in for Prime31's Twitter plug-in: a local user logs in; a status update is logged and reported as finished.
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

        internal static void Initialized() { twitterInitializedEvent?.Invoke(); }
        internal static void LoggedIn(string user) { loginSucceededEvent?.Invoke(user); }
        internal static void Finished(object result) { requestDidFinishEvent?.Invoke(result); }
    }

    public static class TwitterCombo
    {
        public static void init(string consumerKey, string consumerSecret) { TwitterManager.Initialized(); }
        public static void showLoginDialog() { TwitterManager.LoggedIn("local"); }
        public static void postStatusUpdate(string status) { postStatusUpdate(status, null); }
        public static void postStatusUpdate(string status, string pathToImage)
        {
            Debug.Log("Twitter status: " + status);
            TwitterManager.Finished(status);
        }
    }

    public static class Utils
    {
        public static void logObject(object obj) { Debug.Log(obj == null ? "null" : obj.ToString()); }
    }
}
