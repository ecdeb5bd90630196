/*
 * Keeps one persistent scene object that owns the save manager, network save and shop manager, and
 * records which page the game is on. Each static accessor goes through get(), which returns the
 * instance set in Awake, so none of them works before the first Awake has run. The nested
 * MapPlayer, FreePlay, Shop and StartUp classes each set the page and any state the next scene
 * reads, then hand off to CLoadScene.load with a scene name. Their own static get() methods return
 * the per-page data fields held on that single instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CGlobalMgr : MonoBehaviour
{
    private static CGlobalMgr g_instance;

    [SerializeField]
    private CSaveMgr<CSaveFactory2.SaveData> saveMgr = null;
    /// <summary>
    /// If the field is null when read, a manager with a CSaveFactory2 is created and stored, so
    /// later reads return the same one.
    /// </summary>
    public static CSaveMgr<CSaveFactory2.SaveData> SaveMgr
    {
        get
        {
            if (get().saveMgr == null)
            {
                get().saveMgr = new CSaveMgr<CSaveFactory2.SaveData>(new CSaveFactory2());
            }
            return get().saveMgr;
        }
    }

    [SerializeField]
    private CNetworkSave<CSaveFactory2.SaveData> networkSave = null;
    /// <summary>
    /// Init runs once, right after creation, before the instance is handed out; ShopMgr below does
    /// the same with SetUp.
    /// </summary>
    public static CNetworkSave<CSaveFactory2.SaveData> NetworkSave
    {
        get
        {
            if (get().networkSave == null)
            {
                get().networkSave = new CNetworkSave<CSaveFactory2.SaveData>();
                get().networkSave.Init();
            }
            return get().networkSave;
        }
    }

    [SerializeField]
    private CShopMgr shopMgr = null;
    public static CShopMgr ShopMgr
    {
        get
        {
            if (get().shopMgr == null)
            {
                get().shopMgr = new CShopMgr();
                get().shopMgr.SetUp();
            }
            return get().shopMgr;
        }
    }

    [SerializeField]
    private C4News c4news = null;
    /// <summary>
    /// These three are not created on demand; they return whatever was assigned to the serialized
    /// fields, which can be null.
    /// </summary>
    public static C4News C4News { get { return get().c4news; } }

    [SerializeField]
    private CServer server = null;
    public static CServer Server { get { return get().server; }  }

    [SerializeField]
    private AssetBundleManagerUI assetBundleManagerUI = null;
    public static AssetBundleManagerUI AssetBundleManagerUI{ get { return get().assetBundleManagerUI; }}

    public enum Page
    {
        PREPARE,
        TITLE,
        FREE_PLAY,
        MAP_PLAYER,
        SHOP,
    }
    /// <summary>
    /// Starts at PREPARE and is changed only by the nested load methods and _loadMapAsset.
    /// </summary>
    private Page _page = Page.PREPARE;
    public Page page
    {
        get
        {
            return _page;
        }
    }

    public static CGlobalMgr get()
    {
        return g_instance;
    }

    /// <summary>
    /// The first instance becomes the shared one and survives scene loads; any later copy destroys
    /// its own GameObject. g_instance must be set before the GetHashCode calls, because those
    /// properties reach their fields through get().
    /// </summary>
    void Awake()
    {
        if (g_instance == null)
        {
            g_instance = this;
            DontDestroyOnLoad(gameObject);
            // GetHashCode is called only to force the network save and shop manager to be created
            // and initialized now rather than on first use.
            NetworkSave.GetHashCode();
            ShopMgr.GetHashCode();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    [System.Serializable]
    public class MapPlayer
    {
        [SerializeField, HideInInspector]
        public string m_mapID;

        [SerializeField]
        public CMapAsset m_asset;

        [SerializeField]
        public CMP_Mode m_mode = new CMP_Mode();

        /// <summary>
        /// Returns the mapPlayerInfo field of the shared instance.
        /// </summary>
        public static CGlobalMgr.MapPlayer get()
        {
            return g_instance.mapPlayerInfo;
        }

        /// <summary>
        /// Records the map, builds the play mode for it and starts loading the MapPlayer scene; the
        /// map asset itself is loaded by _loadMapAsset, which travels with the unload callback.
        /// </summary>
        public static void load(string mapID, GameObject unloadObj, CLoadScene.OnUnload unload, Sprite background, CSaveFactory2.MapMod mod = null)
        {
            get().m_mapID = mapID;

            // _loadMapAsset is combined with the caller's callback, or used alone when there is
            // none, so CLoadScene receives both.
            if (unload != null)
            {
                unload += get()._loadMapAsset;
            }
            else
            {
                unload = get()._loadMapAsset;
            }

            // With no mod, the mode keeps whatever settings the previous play left in it; only
            // isEvent and the multipliers below are reset.
            if (mod != null)
            {
                get().m_mode.LAuto = mod.LAuto;
                get().m_mode.RAuto = mod.RAuto;
                get().m_mode.PAuto = mod.PAuto;
                get().m_mode.Narrow = mod.Narrow;
                get().m_mode.Mirror = mod.Mirror;
                get().m_mode.Bleed = mod.Bleed;
                get().m_mode.speed = mod.speed;
                get().m_mode.Accel = mod.Accel;
                // If BGAnimMode matches none of the three constants, EnableBGA is left unchanged.
                if (mod.BGAnimMode == mod.BGA_ON)
                {
                    get().m_mode.EnableBGA = CMP_Mode.BGAMode.ON;
                }
                else if (mod.BGAnimMode == mod.BGA_OFF)
                {
                    get().m_mode.EnableBGA = CMP_Mode.BGAMode.OFF;
                }
                else if (mod.BGAnimMode == mod.BGA_COVER)
                {
                    get().m_mode.EnableBGA = CMP_Mode.BGAMode.COVER;
                }

            }

            get().m_mode.isEvent = false;
            get().m_mode.HpMultiple = 0;
            get().m_mode.HealMultiple = 0;
            get().m_mode.ExpMultiple = 0;

            // The multipliers start from zero on every load, so boosts never carry over. Example:
            // with double-exp time left and an avatar exp boost of 20 for this song's genre,
            // ExpMultiple is 0 + 100 + 20 = 120.
            if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.DoubleExpTimeLeft > 0)
            {
                get().m_mode.ExpMultiple += 100;
            }

            // Avatar boosts apply only when the avatar list is loaded, the player's avatar entry
            // is non-null and the map ID is found in the song list; otherwise only the double-exp
            // bonus counts.
            if (CAvatorList.g_avatorList != null)
            {
                CAvatorList.AvatorInfo info = CAvatorList.g_avatorList[CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID];
                if (info != null)
                {
                    CSongList.SongData s = CSongList.songList.getByMapID(mapID);
                    if (s != null)
                    {
                        get().m_mode.ExpMultiple += info.getExpBoost(s.Genre);
                        get().m_mode.HpMultiple += info.getHpBoost();
                        get().m_mode.HealMultiple += info.getHealBoost();
                    }
                }
            }
            CLoadScene.load("MapPlayer", unloadObj, unload, background, false);
        }

        /// <summary>
        /// MapPlayer is not a MonoBehaviour, so the package load runs as a coroutine on the shared
        /// CGlobalMgr; m_asset is set only after that coroutine finishes.
        /// </summary>
        IEnumerator _loadMapAsset()
        {
            CGlobalMgr.get()._page = Page.MAP_PLAYER;
            CLoadPkgMgr.CLoadPkgAsynOp<CMapAsset> loadAsy = new CLoadPkgMgr.CLoadPkgAsynOp<CMapAsset>();
            yield return CGlobalMgr.get().StartCoroutine(loadAsy.getAsyn(m_mapID));
            get().m_asset = loadAsy.obj;
            // Yields once more before the enumerator ends.
            yield return 0;
        }
    }

    [SerializeField]
    private CGlobalMgr.MapPlayer mapPlayerInfo = new CGlobalMgr.MapPlayer();


    [System.Serializable]
    public class FreePlay
    {
        public EFreePlayPage pageType;
        public EFreePlaySort sortType;
        public int songCounter;
        public int levelCounter;
        public bool sortAscend = true;
        public string songID;
        public bool showedNews;

        public static CGlobalMgr.FreePlay get()
        {
            return g_instance.freePlayInfo;
        }

        /// <summary>
        /// Saves the current data and reads it straight back, so the save manager then holds a
        /// freshly deserialized object; references kept to the old saveData object no longer point
        /// at the one that gets saved.
        /// </summary>
        public static void load(GameObject unloadObj, EFreePlayPage page, CLoadScene.OnUnload unload = null, bool showAds = false, Sprite background = null)
        {
            CGlobalMgr.SaveMgr.Save();
            CGlobalMgr.SaveMgr.Load();

            get().pageType = page;
            CGlobalMgr.get()._page = Page.FREE_PLAY;
            CLoadScene.load("FreePlaySelection", unloadObj, unload, background, showAds);
        }
    }

    [SerializeField]
    private CGlobalMgr.FreePlay freePlayInfo = new CGlobalMgr.FreePlay();


    [System.Serializable]
    public class Shop
    {
        public string loadItem = string.Empty;
        public string loadPackage = string.Empty;

        public static CGlobalMgr.Shop get()
        {
            return g_instance.shop;
        }

        /// <summary>
        /// Both fields are cleared first, so the Shop scene sees only the target set by this call.
        /// </summary>
        public static void loadAndOpenPackage(GameObject unloadObj, CLoadScene.OnUnload unload, Sprite bg, string packageName)
        {
            get().loadItem = string.Empty;
            get().loadPackage = string.Empty;
            CGlobalMgr.get()._page = Page.SHOP;
            // The package ID is matched to its SKU and the first match wins; an empty name or an
            // ID with no match leaves loadPackage empty.
            if (!string.IsNullOrEmpty(packageName))
            {
                foreach (CSongPackageList.CSongPackageData package in CSongPackageList.g_packageList.packages)
                {
                    if (package.packageID == packageName)
                    {
                        get().loadPackage = package.packageSKU;
                        break;
                    }
                }
            }
            CLoadScene.load("Shop", unloadObj, unload, bg, false);
        }

        /// <summary>
        /// Unlike the package path, itemId is stored as given, with no lookup.
        /// </summary>
        public static void loadAndOpenItem(GameObject unloadObj, CLoadScene.OnUnload unload, Sprite bg, string itemId)
        {
            get().loadItem = string.Empty;
            get().loadPackage = string.Empty;
            CGlobalMgr.get()._page = Page.SHOP;
            get().loadItem = itemId;
            CLoadScene.load("Shop", unloadObj, unload, bg, false);
        }
    }

    [SerializeField]
    private CGlobalMgr.Shop shop = new CGlobalMgr.Shop();


    [System.Serializable]
    public class StartUp
    {
        public static void load(GameObject unloadObj, CLoadScene.OnUnload unload, Sprite bg)
        {
            CGlobalMgr.get()._page = Page.TITLE;
            CLoadScene.load("StartUp", unloadObj, unload, bg, false);
        }
    }
}
