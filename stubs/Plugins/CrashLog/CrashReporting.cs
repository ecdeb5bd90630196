// Stand-in for Unity's crash reporting service (UnityEngine.CrashLog.CrashReporting): logs that it started.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string appId, string appVersion, string userIdentifier)
        {
            Debug.Log("[CrashReporting] init " + appId);
        }
    }
}
