// Stand-in for Unity's sample AssetBundleManager (AssetBundles): bundles are JSON files fetched by WWW and kept under the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace AssetBundles
{
    // The server's "manifest.json": { "bundle name": ["dependency", ...], ... }.
    public class AssetBundleManifest
    {
        /// <summary>
        /// Filled from JSON text, whereas UnityEngine.AssetBundleManifest is loaded from the
        /// manifest bundle itself.
        /// </summary>
        private readonly Dictionary<string, string[]> mDependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    List<string> deps = new List<string>();
                    foreach (JsonElement d in p.Value.EnumerateArray())
                        deps.Add(d.GetString().ToLower());
                    mDependencies[p.Name.ToLower()] = deps.ToArray();
                }
            }
        }

        public string[] GetAllAssetBundles()
        {
            return new List<string>(mDependencies.Keys).ToArray();
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            string[] deps;
            return mDependencies.TryGetValue(assetBundleName.ToLower(), out deps) ? deps : new string[0];
        }
    }

    // Runs as a coroutine until the bundle and its dependencies are fetched; then GetAsset reads the asset.
    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        private readonly IEnumerator mWork;
        private readonly string mBundle;
        private readonly string mAsset;

        internal AssetBundleLoadAssetOperation(string bundle, string asset)
        {
            mBundle = bundle;
            mAsset = asset;
            mWork = AssetBundleManager.Fetch(bundle, true);
        }

        public object Current
        {
            get { return mWork.Current; }
        }

        public bool MoveNext()
        {
            return mWork.MoveNext();
        }

        public void Reset()
        {
        }

        // A bundle is { "asset name": { the asset's serialized fields }, ... }.
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            // Rebuilds the asset from its JSON with JsonUtility; the sample reads a real
            // AssetBundle with LoadAssetAsync instead.
            string text = AssetBundleManager.LoadedText(mBundle);
            if (text == null)
                return null;
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                JsonElement asset;
                if (!doc.RootElement.TryGetProperty(mAsset, out asset))
                    return null;
                return JsonUtility.FromJson<T>(asset.GetRawText());
            }
        }
    }

    public static class AssetBundleManager
    {
        private const string MANIFEST = "manifest.json";

        private static string sBaseURL = string.Empty;
        private static int sVersion;
        private static bool sOnline = true;
        private static readonly Dictionary<string, string> sLoaded = new Dictionary<string, string>();

        public static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();

        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        public static void SetOnlineMode(bool online)
        {
            sOnline = online;
        }

        public static void SetVersionCode(int version)
        {
            sVersion = version;
        }

        public static void SetSourceAssetBundleURL(string url)
        {
            sBaseURL = url;
        }

        private static string cachePath(string name)
        {
            return Path.Combine(Application.persistentDataPath, "AssetBundles", sVersion.ToString(), name);
        }

        public static bool isCached(string assetBundleName)
        {
            return File.Exists(cachePath(assetBundleName.ToLower()));
        }

        // Reads the manifest of this version (fetching it when online); AssetBundleManifestObject stays null if it can't be had.
        public static IEnumerator Initialize()
        {
            AssetBundleManifestObject = null;
            if (sOnline || !isCached(MANIFEST))
            {
                IEnumerator fetch = download(MANIFEST);
                while (fetch.MoveNext())
                    yield return fetch.Current;
            }
            if (isCached(MANIFEST))
                AssetBundleManifestObject = new AssetBundleManifest(File.ReadAllText(cachePath(MANIFEST)));
        }

        /// <summary>
        /// type is ignored here; the sample passes it on to the bundle's LoadAssetAsync.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            if (AssetBundleManifestObject == null)
                return null;
            return new AssetBundleLoadAssetOperation(assetBundleName.ToLower(), assetName);
        }

        // Fetches a bundle (and, first, its dependencies) unless cached, then holds it loaded.
        internal static IEnumerator Fetch(string name, bool withDependencies)
        {
            if (withDependencies)
            {
                foreach (string dep in AssetBundleManifestObject.GetAllDependencies(name))
                {
                    IEnumerator d = Fetch(dep, false);
                    while (d.MoveNext())
                        yield return d.Current;
                }
            }
            if (!isCached(name) && sOnline)
            {
                IEnumerator fetch = download(name);
                while (fetch.MoveNext())
                    yield return fetch.Current;
            }
            if (isCached(name))
                sLoaded[name] = File.ReadAllText(cachePath(name));
        }

        internal static string LoadedText(string name)
        {
            string text;
            return sLoaded.TryGetValue(name, out text) ? text : null;
        }

        private static IEnumerator download(string name)
        {
            WWW www;
            if (!m_DownloadingWWWs.TryGetValue(name, out www))
            {
                www = new WWW(sBaseURL + name);
                m_DownloadingWWWs[name] = www;
            }
            yield return www;
            if (!m_DownloadingWWWs.Remove(name))
                yield break;
            if (string.IsNullOrEmpty(www.error))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath(name)));
                File.WriteAllText(cachePath(name), www.text);
            }
            else
            {
                Debug.LogWarning("AssetBundle " + name + ": " + www.error);
            }
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            // Drops the bundle at once; the sample counts references and unloads only when the
            // count reaches zero.
            sLoaded.Remove(assetBundleName.ToLower());
        }

        public static void UnloadAllAssetBundle()
        {
            sLoaded.Clear();
        }
    }
}
