/*
 * Loads song maps and single assets through the static AssetBundles.AssetBundleManager API.
 * Initialize reads a version JSON from serverVersionLink. If the server gives no version, it falls
 * back to the "DataVersionCode" stored in PlayerPrefs. It then checks the "min" app version,
 * points the manager at serverURL plus the version code, and loads the manifest. LoadAync runs
 * Initialize on first use. The song helpers pull every map bundle of a song into the cache, report
 * cache state and progress, and use a shared id list to block a second download of the same song.
 * ClearCache empties the cache, the song lists and the stored version, so the next load
 * initializes again.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

public class AssetBundleManagerUI : MonoBehaviour {
    
    public string iOSReleaseServerURL;
    public string iOSReleaseServerVersionLink;
    
    public string iOSDevelopmentServerURL;
    public string iOSDevelopmentServerVersionLink;
    
    public string andReleaseServerURL;
    public string andReleaseServerVersionLink;
    
    public string andDevelopmentServerURL;
    public string andDevelopmentServerVersionLink;
    
    /// <summary>
    /// Empty until Initialize finds a version code; LoadAync runs Initialize while this is empty,
    /// and ClearCache empties it again.
    /// </summary>
    private string versionCode = string.Empty;
    
    private string developmentServerVersionLink {
        get {
            return andDevelopmentServerVersionLink;
        }
    }
    
    private string releaseServerVersionLink {
        get {
            return andReleaseServerVersionLink;
        }
    }
    
    private string releaseServerURL {
        get {
            return andReleaseServerURL;
        }
    }
    
    private string developmentServerURL {
        get {
            return andDevelopmentServerURL;
        }
    }
    
    /// <summary>
    /// The public endpoints resolve through the private release properties to andReleaseServerURL
    /// and andReleaseServerVersionLink; Initialize appends the version code and a slash to
    /// serverURL.
    /// </summary>
    public string serverURL {
        get {
            return releaseServerURL;
        }
    }
    
    public string serverVersionLink {
        get {
            return releaseServerVersionLink;
        }
    }
    
    /// <summary>
    /// Bundle names from the manifest, built on the first LoadAync after initialization; ClearCache
    /// sets it to null so a later manifest is read again.
    /// </summary>
    private List<string> abList;

    /// <summary>
    /// True only when every regular and extra map bundle is cached; after the first miss,
    /// &amp;&amp; skips further isCached calls, and a song with no maps counts as downloaded.
    /// </summary>
    public bool IsSongDownloaded(CSongList.SongData sd) {
        bool isDownload = true;
        for (int i = 0; i < sd.RegularMaps.Count; i++) {
            isDownload = (isDownload && isCached(sd.RegularMaps[i].id));
        }
        for (int i = 0; i < sd.ExtraMaps.Count; i++) {
            isDownload = (isDownload && isCached(sd.ExtraMaps[i].id));
        }
        return isDownload;
    }

    /// <summary>
    /// Ids of songs whose download coroutine is running; an id is added before the first yield and
    /// removed after the callback.
    /// </summary>
    private List<string> downloadingSongData = new List<string>();
    public bool IsSongDownloading(CSongList.SongData songData) {
        return downloadingSongData.Contains(songData.id);
    }
    
    public delegate void DDownloadComplete(CSongList.SongData songData, bool result);
    
    public void songDownload(CSongList.SongData sd, DDownloadComplete cb) {
        StartCoroutine(songDownloadInternal(sd, cb));
    }
    
    /// <summary>
    /// A second request for a song already in downloadingSongData ends at once, without calling cb.
    /// </summary>
    IEnumerator songDownloadInternal(CSongList.SongData sd, DDownloadComplete cb) {
        CSongList.SongData song = sd;
        if (downloadingSongData.Contains(sd.id)) {
            yield break;
        }
        downloadingSongData.Add(sd.id);
        bool waiting;
        bool down;
        while (true) {
            // Each map is loaded through CLoadPkgAsynOp one after another, which downloads its
            // bundle into the cache.
            foreach (CSongList.MapData map in song.RegularMaps)  {
                var mapLC = new CLoadPkgMgr.CLoadPkgAsynOp<CMapAsset>();
                yield return StartCoroutine(mapLC.getAsyn(map.id));
            }
            foreach (CSongList.MapData map in song.ExtraMaps)  {
                var mapLC = new CLoadPkgMgr.CLoadPkgAsynOp<CMapAsset>();
                yield return StartCoroutine(mapLC.getAsyn(map.id));
            }
            // The bundles are unloaded right after loading to free memory; IsSongDownloaded
            // afterwards checks only the cache.
            foreach (CSongList.MapData map in song.RegularMaps) {
                AssetBundles.AssetBundleManager.UnloadAssetBundle(map.id);
            }
            foreach (CSongList.MapData map in song.ExtraMaps) {
                AssetBundles.AssetBundleManager.UnloadAssetBundle(map.id);
            }
            yield return Resources.UnloadUnusedAssets();

            bool result = IsSongDownloaded(sd);
            // On failure the player chooses: YES repeats the whole loop over all maps, and NO
            // falls through so cb gets result false.
            if (result == false) {
                waiting = true;
                down = true;
                string message = CMultiLangMgr.getString("_error_download_fail");
                CUILayer.MessageBox(message, CUI_MessageBox.MB_Type.YES_NO, (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) => {
                    if (yes == CUI_MessageBox.MB_ActionType.YES) {
                        down = true;
                    } else {
                        down = false;
                    }
                    mb.Dismiss();
                    waiting = false;
                });
                // Polls once per frame until the message box callback clears waiting.
                while (waiting) {
                    yield return 0;
                }
                if (down) {
                    continue;
                }
            }
            if (cb != null) {
                cb(sd, result);
            }
            break;
        }
        
        downloadingSongData.Remove(sd.id);
    }
    
    /// <summary>
    /// Returns 1 when the song is fully cached. Otherwise it collects the lowercased map bundles
    /// plus their manifest dependencies, each dependency added once, and gives each bundle an equal
    /// share. Each share counts the bundle's in-flight WWW progress, or 1 if it is cached. Example:
    /// 2 maps sharing 1 dependency make 3 bundles; with one cached, one at 0.5 and one not started,
    /// the result is 1/3 + 0.5/3 = 0.5.
    /// </summary>
    public float SongDownloadProgress(CSongList.SongData sd) {
        if (IsSongDownloaded(sd)) {
            return 1f;
        }

        float progress = 0f;
        List<string> ABs = new List<string>();
        for (int i = 0; i < sd.Maps.Count; i++) {
            string ab = sd.Maps[i].id.ToLower();
            ABs.Add(ab);
            string[] ds = AssetBundles.AssetBundleManager.AssetBundleManifestObject.GetAllDependencies(ab);
            for (int k = 0; k < ds.Length; k++) {
                if (ABs.Contains(ds[k]) == false) {
                    ABs.Add(ds[k]);
                }
            }
        }
        for (int i = 0; i < ABs.Count; i++) {
            if (AssetBundles.AssetBundleManager.m_DownloadingWWWs.ContainsKey(ABs[i])) {
                progress += AssetBundles.AssetBundleManager.m_DownloadingWWWs[ABs[i]].progress / ABs.Count;
            }
            else if (isCached(ABs[i])) {
                progress += 1f / ABs.Count;
            }
        }
        return progress;
    }
    
    /// <summary>
    /// True if the bundle or any of its dependencies has an entry in m_DownloadingWWWs; each
    /// dependency is checked recursively with its own dependencies.
    /// </summary>
    public bool IsAssetBundleDownloading(string ab) {
        if (AssetBundles.AssetBundleManager.m_DownloadingWWWs.ContainsKey(ab.ToLower())) {
            return true;
        }
        string[] ds = AssetBundles.AssetBundleManager.AssetBundleManifestObject.GetAllDependencies(ab.ToLower());
        foreach (string d in ds) {
            if (IsAssetBundleDownloading(d)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares the first three dot-separated numbers of newVer with Application.version and
    /// returns true only if newVer is strictly higher. Example: app "1.2.3" and min "1.3.0" are
    /// equal at index 0, and 3 &gt; 2 at index 1 gives true; equal versions give false. A version
    /// with fewer than three parts, or a part that is not a number, throws.
    /// </summary>
    bool versionRequirement(string newVer) {
        string[] gver = Application.version.Split('.');
        string[] nver = newVer.Split('.');
        int[] gverInt = new int[3];
        int[] nverInt = new int[3];
        for (int i = 0; i < 3; i++) {
            gverInt[i] = int.Parse(gver[i]);
            nverInt[i] = int.Parse(nver[i]);
            if (nverInt[i] > gverInt[i]) {
                return true;
            }
            if (nverInt[i] < gverInt[i]) {
                return false;
            }
        }
        return false;
    }
    
    public IEnumerator Initialize() {
        // Once a version code is set, Initialize does nothing.
        if (string.IsNullOrEmpty(versionCode)) {
            Caching.compressionEnabled = true;
            
            var loadVersionLink = new WWW(serverVersionLink);
            yield return loadVersionLink;
            // Only a request with no error and a non-empty body is parsed for "version".
            if (string.IsNullOrEmpty(loadVersionLink.error) && string.IsNullOrEmpty(loadVersionLink.text) == false) {
                object result = Json.Deserialize(loadVersionLink.text);
                var dict = (Dictionary<string, object>) result;
                if (dict != null && dict.ContainsKey("version")) {
                    versionCode = (string)dict ["version"];
                }
            }

            // With no server version the manager goes offline and reuses the last saved code. With
            // none saved, an error is shown and the method stops, leaving versionCode empty so a
            // later LoadAync tries again.
            if (string.IsNullOrEmpty(versionCode)) {
                AssetBundles.AssetBundleManager.SetOnlineMode(false);
                if (PlayerPrefs.HasKey("DataVersionCode")) {
                    versionCode = PlayerPrefs.GetString("DataVersionCode");
                } else {
                    bool waiting = true;
                    CUILayer.MessageBox(CMultiLangMgr.getString("_error_download_fail_essential"), CUI_MessageBox.MB_Type.OK, (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) => {
                        waiting = false;
                        mb.Dismiss();
                    });
                    while (waiting) {
                        yield return 0;
                    }
                    yield break;
                }
            } else {
                AssetBundles.AssetBundleManager.SetOnlineMode(true);
            }

            while (!Caching.ready) {
                yield return 0;
            }
            // The same response is parsed again for "min". When min is above the app version, an
            // upgrade prompt opens a download page and initialization ends here.
            object r = Json.Deserialize(loadVersionLink.text);
            var d2 = (Dictionary<string, object>)r;
            if (d2 != null && d2.ContainsKey("min") && versionRequirement((string)d2["min"])) {
                string message = CMultiLangMgr.getString("_error_plz_upgrade");
                CUILayer.MessageBox(message, CUI_MessageBox.MB_Type.YES_NO, (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) => {
                    Application.OpenURL("http://downloads.example");
                    mb.StartDetecting();
                });
                yield break;
            }
            
            int v = 0;
            // The code must parse as an integer, for example " 42 " trims to 42; otherwise an
            // error is shown and initialization stops.
            if (int.TryParse(versionCode.Trim(), out v)) {
                AssetBundles.AssetBundleManager.SetVersionCode(v);
            } else {
                bool waiting = true;
                CUILayer.MessageBox(CMultiLangMgr.getString("_error_download_fail_essential"), CUI_MessageBox.MB_Type.OK, (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) => {
                    waiting = false;
                    mb.Dismiss();
                });
                while (waiting) {
                    yield return 0;
                }
                yield break;
            }

            // The manifest loads from serverURL + versionCode + "/". Each failure shows an error
            // and, after OK, retries with no limit. The code is saved to PlayerPrefs only after a
            // manifest loads.
            while (true) {
                AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(serverURL + versionCode + "/");
                yield return StartCoroutine(AssetBundles.AssetBundleManager.Initialize());
                if (AssetBundles.AssetBundleManager.AssetBundleManifestObject == null) {
                    bool waiting = true;
                    Debug.Log ("Download Fail");
                    CUILayer.MessageBox(CMultiLangMgr.getString("_error_download_fail_essential"), CUI_MessageBox.MB_Type.OK, (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) => {
                        waiting = false;
                        mb.Dismiss();
                    });
                    while (waiting) {
                        yield return 0;
                    }
                    continue;
                }
                PlayerPrefs.SetString("DataVersionCode", versionCode);
                break;
            }
        }
    }
    
    /// <summary>
    /// Holder through which a LoadAync coroutine hands back its request and loaded object, since
    /// the enumerator itself returns no value.
    /// </summary>
    public class LoadClass<T> where T : Object {
        public AssetBundles.AssetBundleLoadAssetOperation request;
        public T obj;
    }
    
    public LoadClass<T> GetLoadClass<T>() where T : Object {
        return new LoadClass<T>();
    }
    
    /// <summary>
    /// Ends without setting obj when initialization fails, when the bundle is not in the manifest,
    /// or when no request is made, so callers must check loadClass.obj for null. The bundle name is
    /// matched exactly as passed, with no lowercasing.
    /// </summary>
    public IEnumerator LoadAync<T>(string assetBundleName, string assetName, LoadClass<T> loadClass) where T : Object {
        // Call Initialize() just if it's not called yet.
        if (string.IsNullOrEmpty(versionCode)) {
			yield return StartCoroutine(Initialize());
        }
        if (AssetBundles.AssetBundleManager.AssetBundleManifestObject == null) {
            yield break;
        }
        if (abList == null) {
            abList = new List<string>(AssetBundles.AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles());
        }
        
        if (abList.Contains(assetBundleName) == false) {
            yield break;
        }

        loadClass.request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(T));
        if (null == loadClass.request) {
            yield break;
        }

        yield return StartCoroutine (loadClass.request);

        T obj = loadClass.request.GetAsset<T>();
        if (null != obj) {
            loadClass.obj = obj;
        }
    }
    
    public void Unload(string assetbundleName) {
        AssetBundles.AssetBundleManager.UnloadAssetBundle(assetbundleName);
    }
    
    public bool isCached(string assetBundleName) {
        // Lowercased before the lookup, matching the lowercase names SongDownloadProgress uses for
        // manifest entries.
        assetBundleName = assetBundleName.ToLower();
        return AssetBundles.AssetBundleManager.isCached(assetBundleName);
    }
    
    /// <summary>
    /// Bundles are unloaded before Caching.CleanCache. Clearing versionCode, abList and the saved
    /// key makes the next LoadAync run Initialize again from the server.
    /// </summary>
    public void ClearCache() {
        AssetBundles.AssetBundleManager.UnloadAllAssetBundle();
        Resources.UnloadUnusedAssets();
        Caching.CleanCache();

        CSongList.Clear();
        CSongRef.Clear();
        CSongPackageList.Clear();
        PlayerPrefs.DeleteKey("DataVersionCode");
        versionCode = string.Empty;
        abList = null;
    }
}
