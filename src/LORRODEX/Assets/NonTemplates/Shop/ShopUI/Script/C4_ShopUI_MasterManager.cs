/*
 * Coordinates the four shop pages (package, item, music, bit) as a singleton. A caller first hands
 * each page its data array through the Set...ListReference methods, then calls
 * InstantiateAllPrefab once. That call starts every page's CreateAllPrefabs coroutine on the page
 * itself, plus a coroutine that polls isAllLoadingFinished each frame; when all four pages report
 * done, it raises onAllLoadingFinish and fades out the black overlay that Start made opaque. Buy
 * presses from the pages are relayed through typed public events, and the back button raises
 * onReadyToExitShopScene once loading is over.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class C4_ShopUI_MasterManager : CSingleton<C4_ShopUI_MasterManager >
{
    #region Const

    #endregion

    #region Properties

    /// <summary>
    /// Update writes this to bitText every frame, so setting the property is enough to refresh the
    /// display.
    /// </summary>
    public int userBitCount
    {
        get;
        set;
    }

    /// <summary>
    /// Update writes this to fragText every frame in the same way.
    /// </summary>
    public int userFragCount
    {
        get;
        set;
    }

    /// <summary>
    /// True only when all four pages report loading finished. It gates the detail animations and
    /// the back button, and it ends the polling coroutine.
    /// </summary>
    public bool isAllLoadingFinished
    {
        get
        {
            return packageManager.isAllLoadingFinished && itemManager.isAllLoadingFinished && musicManager.isAllLoadingFinished && bitManager.isAllLoadingFinished;
        }
    }

    #endregion

    #region Delegates and Events

    /// <summary>
    /// These typed events re-raise the page managers' buy events, which are subscribed in Start,
    /// and carry the pressed row's data object.
    /// </summary>
    public delegate void OnPackageBuyButtonPressed(C4_ShopUI_PackageDataScriptableObject buyPackageData);
    public event OnPackageBuyButtonPressed onPackageBuyButtonPressedEvent;
    public delegate void OnItemBuyButtonPressed(C4_ShopUI_ItemDataScriptableObject buyItemData);
    public event OnItemBuyButtonPressed onItemBuyButtonPressedEvent;
    public delegate void OnMusicBuyButtonPressed(C4_ShopUI_MusicDataScriptableObject buyMusicData);
    public event OnMusicBuyButtonPressed onMusicBuyButtonPressedEvent;
    public delegate void OnBitBuyButtonPressed(C4_ShopUI_BitDataScriptableObject buyBitData);
    public event OnBitBuyButtonPressed onBitBuyButtonPressedEvent;
    /// <summary>
    /// Raised from isAllLoadingFinishedChecking at the first frame end where every page reports
    /// done.
    /// </summary>
    public event Action onAllLoadingFinish;

    /// <summary>
    /// Raised when the back button is pressed after loading, through darkenScreenToBlack.
    /// </summary>
    public event Action onReadyToExitShopScene;

    #endregion

    #region Inspector Variable

    [Space(40)]
    public C4_ShopUI_PackagePageManager packageManager;
    public C4_ShopUI_ItemPageManager itemManager;
    public C4_ShopUI_MusicPageManager musicManager;
    public C4_ShopUI_BitPageManager bitManager;
    public CUI_Button backButton;
    public TextMesh bitText;
    public TextMesh fragText;
    /// <summary>
    /// Start makes this fully opaque black and active, and fadeinScreenFromBlack clears it after
    /// loading.
    /// </summary>
    public SpriteRenderer screenBlackOverlay;
    /// <summary>
    /// Multiplied by deltaTime to form the per-frame Lerp factor, so larger values fade faster.
    /// </summary>
    public float screenOverlayFadeSpeed = 10f;

    #endregion

    #region Instance Variable

    /// <summary>
    /// Set by the first InstantiateAllPrefab call so that each page's prefabs are created only
    /// once.
    /// </summary>
    private bool isAlreadyStartedInstantiation = false;
    private int originalUserBitCount;
    private int originalUserFragCount;
    #endregion

    #region API functions (InstantiateAllPrefab(), SetPackageListReference(), SetItemListReference(), SetMusicListReference(), SetBitListReference(), UpdatePackagePageData(), UpdateItemPageData(), UpdateMusicPageData(), UpdateBitPageData(), UpdateAllPageData(), PlayGotoTargetPackageDetailModeAnimation(), PlayGotoTargetItemDetailModeAnimation(), SetLanguage())

    /// <summary>
    /// The array is stored by reference on the page. Call these before InstantiateAllPrefab,
    /// because row creation reads the array by row index.
    /// </summary>
    public void SetPackageListReference(C4_ShopUI_PackageDataScriptableObject[] packageList)
    {
        packageManager.concreteBuyableScriptableObjectList = packageList;
    }

    public void SetItemListReference(C4_ShopUI_ItemDataScriptableObject[] itemList)
    {
        itemManager.concreteBuyableScriptableObjectList = itemList;
    }

    public void SetMusicListReference(C4_ShopUI_MusicDataScriptableObject[] musicList)
    {
        musicManager.concreteBuyableScriptableObjectList = musicList;
    }

    public void SetBitListReference(C4_ShopUI_BitDataScriptableObject[] bitList)
    {
        bitManager.concreteBuyableScriptableObjectList = bitList;
    }

    /// <summary>
    /// Note this also call at the same time for all pages
    /// </summary>
    public void InstantiateAllPrefab()
    {
        // A repeat call only logs a warning and starts nothing; existing rows are refreshed
        // through the Update...PageData methods.
        if (isAlreadyStartedInstantiation)
        {
            Debug.LogWarning("InstantiateAllPrefab() can call only once");
            return;
        }

        isAlreadyStartedInstantiation = true;
        // Each creation coroutine runs on that page's own component, and all four are started in
        // this same call rather than one after another.
        packageManager.StartCoroutine(packageManager.CreateAllPrefabs());
        itemManager.StartCoroutine(itemManager.CreateAllPrefabs());
        musicManager.StartCoroutine(musicManager.CreateAllPrefabs());
        bitManager.StartCoroutine(bitManager.CreateAllPrefabs());
        // The poller only reads the pages' flags, so it needs no ordering with the page
        // coroutines.
        StartCoroutine(isAllLoadingFinishedChecking());

    }

    public void UpdatePackagePageData()
    {
        // There is no loading check here. The page's UpdateAllPrefabs coroutine rewrites its rows
        // from the current array, for example after SetLanguage.
        packageManager.StartCoroutine(packageManager.UpdateAllPrefabs());
    }

    public void UpdateItemPageData()
    {
        itemManager.StartCoroutine(itemManager.UpdateAllPrefabs());
    }

    public void UpdateMusicPageData()
    {
        musicManager.StartCoroutine(musicManager.UpdateAllPrefabs());
    }

    public void UpdateBitPageData()
    {
        bitManager.StartCoroutine(bitManager.UpdateAllPrefabs());
    }

    /// <summary>
    /// Starts all four refresh coroutines in the same call.
    /// </summary>
    public void UpdateAllPageData()
    {
        UpdatePackagePageData();
        UpdateItemPageData();
        UpdateMusicPageData();
        UpdateBitPageData();
    }

    public void PlayGotoTargetPackageDetailModeAnimation(string packageUID)
    {
        // Before loading completes, the request is logged and ignored.
        if (!isAllLoadingFinished)
        {
            Debug.LogError("Can not PlayGotoTargetItemDetailModeAnimation(), because not all loading has finished");
            return;
        }

        // Switches the visible page to Package before asking it to play the detail animation for
        // the given UID.
        CSingleton<C4_ShopUI_PageSelection>.Instance.ActivePage = C4_ShopUI_PageSelection.Page.Package;
        packageManager.PlayDetailAnimation(packageUID);
    }

    public void PlayGotoTargetItemDetailModeAnimation(string itemUID)
    {
        if (!isAllLoadingFinished)
        {
            Debug.LogError("Can not PlayGotoTargetItemDetailModeAnimation(), because not all loading has finished");
            return;
        }

        CSingleton<C4_ShopUI_PageSelection>.Instance.ActivePage = C4_ShopUI_PageSelection.Page.Item;
        itemManager.PlayDetailAnimation(itemUID);
    }
    
    /// <summary>
    /// Only changes the language setting. Rows already built keep their text until an
    /// Update...PageData call rewrites them, because description lookups read the language at the
    /// moment a row is written.
    /// </summary>
    public void SetLanguage(C4_ShopUI_MultiLangManager.Language setTo)
    {
        CSingleton<C4_ShopUI_MultiLangManager>.Instance.LanguageOption = setTo;
    }
    #endregion

    #region Unity Callback Functions(Start(), Update())

    void Start()
    {
        // Routes each page's buy press to the matching typed relay handler.
        packageManager.onBuyButtonPressedEvent += PackageManager_onBuyButtonPressedEvent;
        itemManager.onBuyButtonPressedEvent += ItemManager_onBuyButtonPressedEvent;
        musicManager.onBuyButtonPressedEvent += MusicManager_onBuyButtonPressedEvent;
        bitManager.onBuyButtonPressedEvent += BitManager_onBuyButtonPressedEvent;

        backButton.onPressedEvent += BackButton_onPressedEvent;

        // The screen starts fully black, so rows become visible only when fadeinScreenFromBlack
        // clears the overlay after loading.
        screenBlackOverlay.color = new Color(0, 0, 0, 1);
        screenBlackOverlay.gameObject.SetActive(true);
    }

  
    void Update()
    {
        // The counts are pushed to the text every frame rather than when they change.
        bitText.text = userBitCount.ToString();
        fragText.text = userFragCount.ToString();
    }

    #endregion

    #region Private function (isAllLoadingFinishedChecking())

    IEnumerator isAllLoadingFinishedChecking()
    {
        // Checked once per frame, at the end of the frame.
        while (!isAllLoadingFinished)
            yield return new WaitForEndOfFrame();

        if (onAllLoadingFinish != null)
            onAllLoadingFinish();

        // The fade starts only after the onAllLoadingFinish listeners have run.
        StartCoroutine(fadeinScreenFromBlack());
    }

    void BackButton_onPressedEvent()
    {
        // Pressing back while loading only logs a message.
        if (!isAllLoadingFinished)
        {
            Debug.Log("Loading not completed, can not back now");
            return;
        }

        StartCoroutine(darkenScreenToBlack());
    }

    #endregion

    #region Coroutines (fadeinScreenFromBlack(), darkenScreenToBlack())

    IEnumerator fadeinScreenFromBlack()
    {
        // Each frame moves alpha the fraction deltaTime*screenOverlayFadeSpeed of the way to 0. At
        // speed 10 and 0.016 s frames the factor is 0.16, so alpha goes from 1 to 0.84 to about
        // 0.71, and the loop ends once alpha is at or below 0.05. A factor of 1 or more is clamped
        // by Lerp, so alpha drops to 0 in one frame.
        while (screenBlackOverlay.color.a > 0.05)
        {
            float newAlpha = Mathf.Lerp(screenBlackOverlay.color.a, 0, ((Time.deltaTime * screenOverlayFadeSpeed)));
            Color newColor = screenBlackOverlay.color;
            newColor.a = newAlpha;
            screenBlackOverlay.color = newColor;

            yield return null;
        }

        // The overlay is deactivated rather than left transparent.
        screenBlackOverlay.gameObject.SetActive(false);
    }

    IEnumerator darkenScreenToBlack()
    {
        // Raises onReadyToExitShopScene immediately; the coroutine has no other step.
        onReadyToExitShopScene();
        yield break;
    }

    #endregion

    #region delegate handling function (PackageManager_onBuyButtonPressedEvent(), ItemManager_onBuyButtonPressedEvent(), MusicManager_onBuyButtonPressedEvent(), BitManager_onBuyButtonPressedEvent())

    void PackageManager_onBuyButtonPressedEvent(C4_ShopUI_PackageDataScriptableObject buyPackageData)
    {
        // Re-raises the page's buy press with the same data object. The three handlers below do
        // the same for items, music and bits.
        onPackageBuyButtonPressedEvent(buyPackageData);
    }

    void ItemManager_onBuyButtonPressedEvent(C4_ShopUI_ItemDataScriptableObject buyItemData)
    {
        onItemBuyButtonPressedEvent(buyItemData);
    }

    void MusicManager_onBuyButtonPressedEvent(C4_ShopUI_MusicDataScriptableObject buyMusicData)
    {
        onMusicBuyButtonPressedEvent(buyMusicData);
    }

    void BitManager_onBuyButtonPressedEvent(C4_ShopUI_BitDataScriptableObject buyBitData)
    {
        onBitBuyButtonPressedEvent(buyBitData);
    }

    #endregion

}
