// Stand-in for UnityEngine.Social and Caching: the social platform is whatever plug-in made itself active;
// the asset-bundle cache is a folder under persistentDataPath.
using System;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active == null ? null : Active.localUser; } }
    }

    public static class Caching
    {
        public static bool compressionEnabled { get; set; }
        public static bool ready { get { return true; } }
        public static bool CleanCache()
        {
            string dir = Path.Combine(Application.persistentDataPath, "AssetBundles");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return true;
        }
    }
}
