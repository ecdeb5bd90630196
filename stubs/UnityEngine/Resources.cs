// Stand-in for UnityEngine.Resources and SceneManager: assets come from the game's src/Assets/Resources files
// (embedded in the game's assembly) or from objects the player registered; scenes are the player's builders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Makes an object (a prefab, a sprite, a clip) loadable under a path, as a file under Resources/ would be.</summary>
        public static void Register(string path, Object asset) { registered[path] = asset; }
        internal static void Reset() { registered.Clear(); }

        // The text of the game's data file at that path (any extension), or null.
        static string Text(string path)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                foreach (string res in a.GetManifestResourceNames())
                {
                    if (!res.StartsWith("Resources/")) continue;
                    string rel = res.Substring("Resources/".Length);
                    string ext = Path.GetExtension(rel);
                    if (rel.Substring(0, rel.Length - ext.Length) != path) continue;
                    using (var r = new StreamReader(a.GetManifestResourceStream(res))) return r.ReadToEnd();
                }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Apart from registered objects, only ScriptableObject types (filled from the file's JSON)
        /// and TextAsset load from files here; other types such as Sprite or GameObject give null,
        /// where Unity would load them.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object o) && type.IsInstanceOfType(o)) return o;
            string text = Text(path);
            if (text == null) return null;
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = ScriptableObject.CreateInstance(type);
                JsonUtility.readingAsset = true;
                try { JsonUtility.FromJsonOverwrite(text, asset); }
                finally { JsonUtility.readingAsset = false; }
            }
            else if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(text);
            else return null;
            asset.name = Path.GetFileName(path);
            return asset;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Completes at once, unlike Unity, which loads over later frames.
            return new ResourceRequest { asset = Load(path, type), isDone = true };
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        public static void UnloadAsset(Object asset) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null; } }
    }

    public static class SceneManager
    {
        static readonly List<string> loaded = new List<string>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Loaded(string name)
        {
            loaded.Add(name);
            Time.LevelLoaded();
            // Always reports Additive, whatever mode was asked; Unity passes the real load mode.
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Additive);
        }
        public static Scene GetActiveScene() { return new Scene { name = loaded.LastOrDefault() }; }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { Engine.QueueScene(name, (Engine.LoadSceneModeValue)mode); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            Debug.Log("LoadSceneAsync(\"" + name + "\")");
            return Engine.QueueScene(name, (Engine.LoadSceneModeValue)mode);
        }
    }
}
