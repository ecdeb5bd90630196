/*
 * Runs scene changes through an additive "Loading" scene. The static load records the target
 * scene, an object to destroy, unload callbacks and a background, then loads Loading on the
 * CGlobalMgr coroutine host; a second call is ignored while a load is pending. The CLoadScene in
 * that scene shows the background and fades in. startUnload runs the unload callbacks, destroys
 * the old root, forces garbage collection and asset unloading, may show an ad, then loads the
 * target scene. The target passes its callback to loadEnd, which starts the fade-out, and
 * startNextScene then destroys the loading object and calls that callback.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class CLoadScene : MonoBehaviour {
    
    public delegate void OnLoad();
    public delegate IEnumerator OnUnload();
    /// <summary>
    /// Acts as a busy flag: it is non-empty from load until the target scene has finished loading.
    /// </summary>
    private static string sceneToLoad = string.Empty;
    
    private static CLoadScene _instance;
    public static CLoadScene g_instance {
        get {
            return _instance;
        }
    }
    private static OnUnload _unload;
    private static GameObject _unloadObj;
    private OnLoad _onLoadEvent;
    
    public SpriteRenderer backgroundRenderer;
    private static Sprite _background;
    
    public static void load(string loadSceneName, GameObject unloadObj, OnUnload unload, Sprite background, bool showAds) {
        if (sceneToLoad == string.Empty) {
            g_showAds = showAds;
            sceneToLoad = loadSceneName;
            _unloadObj = unloadObj;
            _unload = unload;
            _background = background;
            CGlobalMgr.get().StartCoroutine(loadSceneAdditive(showAds));
        }
    }

    private static IEnumerator loadSceneAdditive(bool showAds) {
        yield return new WaitForEndOfFrame();
        yield return SceneManager.LoadSceneAsync("Loading", LoadSceneMode.Additive);
    }
    
    void Awake() {
        // The static background is moved to the renderer and then cleared, so the sprite is not
        // held after use.
        if (_background != null) {
            backgroundRenderer.sprite = _background;
            _background = null;
        }
        _instance = this;
    }
    
	IEnumerator Start () {
        yield return new WaitForEndOfFrame();
        GetComponent<Animator>().Play("FadeIn");
    }
    
    static int adsCounter = 1;
    static bool g_showAds;
    
    private float timer = 0;
    private bool gotoNextScene = false;

    bool loadend = false;
    void Update() {
        // timer counts from this object's first Update, so the switch happens no earlier than 1.5
        // seconds after that.
        timer += Time.deltaTime;

        float sec = 1.5f;

        if (loadend) {
            loadend = false;

            Animator animC = GetComponent<Animator>();
            animC.Play("FadeOut");
        }

        if (timer > sec && gotoNextScene) {
            gotoNextScene = false;

            // Without a callback from loadEnd, gotoNextScene is already reset and the switch does
            // not happen. Destroy takes effect at the end of the frame, so the callback still runs
            // here.
            if (_onLoadEvent != null) {
                Destroy(this.gameObject);
                if (_onLoadEvent != null) {
                    _onLoadEvent();
                }
                _onLoadEvent = null;
                _instance = null;
            }
        }
    }
    
    void startUnload() {
        StartCoroutine(UnloadScene());
    }
    
    IEnumerator UnloadScene() {
        // Unload first.
        if (_unload != null) {
            // Each delegate in the multicast list is run as its own coroutine and awaited in turn;
            // calling _unload directly would return only the last enumerator.
            foreach (OnUnload unload in _unload.GetInvocationList()) {
                yield return StartCoroutine(unload());
            }
            _unload = null;
        }

        yield return new WaitForEndOfFrame ();
        // destroy the root object.
        if (_unloadObj != null) {
            Destroy(_unloadObj);
            _unloadObj = null;
            yield return new WaitForEndOfFrame();	
        }
        
        // Collect.
        System.GC.Collect(0);
        yield return 0;
        System.GC.Collect(1);
        yield return 0;
        System.GC.Collect(2);
        yield return 0;
        
        // Clear resources
        yield return Resources.UnloadUnusedAssets();
        
        // Ads
        if (CPlayerInfo.isFullVersion() == false && g_showAds == true) {
            // The counter starts at 1. The first eligible change makes it 2; the next makes it 3
            // and shows an ad if one is ready, then resets to 0, so later ads come every third
            // change. If no ad is ready, the counter keeps rising and each later change tries
            // again.
            adsCounter++;
            if (adsCounter >= 3 && Advertisement.IsReady()) {
                adsCounter = 0;
                Advertisement.Show();
            }
        }
        
        // Load next scene.
        yield return new WaitForEndOfFrame ();
        yield return SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
        // Clearing the busy flag after the target scene loads lets load accept the next request.
        sceneToLoad = string.Empty;
    }
    
    /// <summary>
    /// Called from the loaded scene; it stores the callback that Update runs after startNextScene
    /// and the 1.5-second minimum.
    /// </summary>
    public void loadEnd(OnLoad onload) {
        System.GC.Collect();
        _onLoadEvent = onload;
        loadend = true;
    }
    
    void startNextScene() {
        gotoNextScene = true;
    }
}
