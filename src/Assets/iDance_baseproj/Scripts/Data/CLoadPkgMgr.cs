using UnityEngine;
using System;
using System.Collections;

public class CLoadPkgMgr
{
	// The game's assets by name, as files under Resources (data assets are JSON text).
	public static T get<T>(string name) where T : UnityEngine.Object
	{
		return Resources.Load<T>(name);
	}

	public class CLoadPkgAsynOp<T> : IDisposable where T : UnityEngine.Object
	{
		public T obj;
		public bool isDone;
		public float progress;

		public T asset
		{
			get { return obj; }
		}

		// A bundle that the bundle server lists and the device lacks is downloaded first (a song's download waits on it); an asset that only the bundle holds is taken from it.
		public IEnumerator getAsyn(string name)
		{
			AssetBundles.AssetBundleManifest manifest = AssetBundles.AssetBundleManager.AssetBundleManifestObject;
			AssetBundles.AssetBundleLoadAssetOperation load = null;
			// A download happens only when the manifest is loaded, the bundle is not cached, and
			// its lower-cased name is listed.
			if (manifest != null && !AssetBundles.AssetBundleManager.isCached(name) && Array.IndexOf(manifest.GetAllAssetBundles(), name.ToLower()) >= 0)
				yield return load = AssetBundles.AssetBundleManager.LoadAssetAsync(name, name, typeof(T));
			obj = CLoadPkgMgr.get<T>(name);
			if (obj == null && load != null)
				obj = load.GetAsset<T>();
			// Done is set even when obj stayed null, so callers must check obj.
			progress = 1f;
			isDone = true;
			yield break;
		}

		public void Dispose()
		{
			obj = null;
		}
	}
};
