// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): logs the user and the events sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void SetUserId(string userId)
        {
            Debug.Log("[Analytics] user " + userId);
        }

        /// <summary>
        /// Only logs; real Unity Analytics sends the event and returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string text = customEventName;
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> kv in eventData)
                    text += " " + kv.Key + "=" + kv.Value;
            }
            Debug.Log("[Analytics] " + text);
        }
    }
}
