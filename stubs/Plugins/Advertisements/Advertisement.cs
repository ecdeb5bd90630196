// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): an ad is always ready, showing one logs it.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId)
        {
            Debug.Log("[Advertisement] initialized");
        }

        public static bool IsReady()
        {
            return true;
        }

        public static void Show()
        {
            Debug.Log("[Advertisement] ad shown");
        }
    }
}
