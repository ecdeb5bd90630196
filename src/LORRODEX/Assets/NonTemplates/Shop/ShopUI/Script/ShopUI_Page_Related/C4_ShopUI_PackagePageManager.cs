/*
 * Builds and refreshes the package shop page, one row per entry of
 * concreteBuyableScriptableObjectList. Each row is an empty holder carrying an AudioPlayersHolder
 * and a PackageDataHolder, with the package prefab and one song icon per song placed under it. The
 * song icons' audio players are collected into a single array that both the holder manager and the
 * AudioPlayersHolder reference. Row creation ends by calling updateSingleBuyableObject, which
 * writes the name and price. Opening a row's detail view turns off its scrolling and switches to
 * the default music if none of its songs is playing; collapsing turns scrolling back on.
 */
using UnityEngine;

public class C4_ShopUI_PackagePageManager : C4_ShopUI_BuyableObjectBaseManagerWithDefailButton< C4_ShopUI_PackagePageManager,C4_ShopUI_PackageDataScriptableObject>
{
    #region Properties
    #endregion

    #region Inspector Variable

    /// <summary>
    /// Instantiated once per song. It must carry a C4_Shop_UI_AudioPlayer on its root and a
    /// C4_ShopUI_SongIconSwitchSprite in its children.
    /// </summary>
    public GameObject songIconPrefab;
    /// <summary>
    /// Its root must carry a C4_ShopUI_PackageHolderManager whose button reference has at least as
    /// many songNames entries as the package has songs.
    /// </summary>
    public GameObject packagePrefabExcludeSongIcon;

    #endregion

    #region Instance Variable
    #endregion

    #region API function (PlayDetailAnimation())

    /// <summary>
    /// The base class selects the row and runs the animation; this override adds the
    /// package-specific steps for the row it returns.
    /// </summary>
    public override int PlayDetailAnimation(string UID)
    {
        int targetRow = base.PlayDetailAnimation(UID);

        // A result of -1 means the base refused the request. It is passed on unchanged and no row
        // is touched.
        if (targetRow == -1)
        {
            Debug.LogWarning("package page still in detail mode, call to play another PlayGotoTargetPackageDetailModeAnimation() using C4_ShopUI_MasterManager is not allowed, ignore call");
            return -1;
        }

        //disable scrollable for package page
        holderGameObjectList[targetRow].GetComponent<C4_ShopUI_AudioPlayersHolder>().SetScrollable(false);

        // Scrolling is turned off first, then the audio check runs on the same row.
        // onDetailCollapseFinished turns scrolling back on.
        stopAudioAndPlayDefaultBGMIfDetailPackageSongIsNotAlreadyPlaying(targetRow);

        return targetRow;
    }

    #endregion

    #region Utilitiy function (createSingleBuyableObject())

    /// <summary>
    /// Expects row to index the data array and an existing slot in holderGameObjectList. Steps A to
    /// C build the row, and the row is named only by the updateSingleBuyableObject call at the end.
    /// </summary>
    protected override void createSingleBuyableObject(int row)
    {

        C4_ShopUI_PackageDataScriptableObject concreteScriptableObject = concreteBuyableScriptableObjectList[row];

        //A. create template empty gameObject (begin)
        GameObject templateGameObject = new GameObject();
        // The holder is stored before its children exist. Later lookups by row (scrolling, audio,
        // expansion) all go through this entry.
        holderGameObjectList[row] = templateGameObject;
        // Uses the same row height rule as the item page, relative to this manager.
        Vector3 templateGameObjectLocalPosition = new Vector3(0, C4_ShopUI_Utility.GetWorldHeight(row, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT), 0);
        templateGameObject.transform.parent = this.transform;
        templateGameObject.transform.localPosition = templateGameObjectLocalPosition;
        //A. create template empty gameObject (end)

        //B. instantiate package prefab (begin) ----------------------
        GameObject packagePrefab = Instantiate(packagePrefabExcludeSongIcon, Vector3.zero, Quaternion.identity) as GameObject;
        packagePrefab.transform.parent = templateGameObject.transform;
        // The package prefab sits at x 960, z 1 within the row, the same placement as the item
        // page's text prefab.
        packagePrefab.transform.localPosition = new Vector3(960, 0, 1);

        C4_ShopUI_PackageHolderManager packageHolderManager = packagePrefab.GetComponent<C4_ShopUI_PackageHolderManager>();

        // The AudioPlayersHolder is added to the row root. PlayDetailAnimation,
        // onDetailCollapseFinished and the audio check all find it there with GetComponent.
        packageHolderManager.audioPlayersHolder = templateGameObject.AddComponent<C4_ShopUI_AudioPlayersHolder>();

        C4_ShopUI_PackagePrefabButtonsReference packageButtonsReference = packageHolderManager.packagePrefabButtonReference;

        //C.instantiate song prefab(begin) --------------------
        GameObject[] songIcons = new GameObject[concreteScriptableObject.songDataList.Length];
        C4_Shop_UI_AudioPlayer[] tempAudioPlayers = new C4_Shop_UI_AudioPlayer[concreteScriptableObject.songDataList.Length];
        // The array is assigned before it is filled. Because it is the same array object, entries
        // written in the loop are visible through packageHolderManager.audioPlayers, and through
        // the AudioPlayersHolder once it receives the array after the loop.
        packageHolderManager.audioPlayers = tempAudioPlayers;

        // An empty songDataList creates no icons and leaves both arrays empty.
        for (int songIndex = 0; songIndex < concreteScriptableObject.songDataList.Length; songIndex++)
        {
            GameObject songIconPrefab_ = GameObject.Instantiate(songIconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            songIcons[songIndex] = songIconPrefab_;
            songIconPrefab_.transform.parent = templateGameObject.transform;
            // Icons are laid out left to right, 220 units apart, starting at x 149: song 0 at 149,
            // song 1 at 369, song 2 at 589.
            songIconPrefab_.transform.localPosition = new Vector3(149 + (songIndex * 220), 0, -5);

            C4_ShopUI_SongIconSwitchSprite songIconSwitchSprite = songIconPrefab_.GetComponentInChildren<C4_ShopUI_SongIconSwitchSprite>();
            songIconSwitchSprite.SetSprite(concreteScriptableObject.songDataList[songIndex].songIconSprite);

            C4_Shop_UI_AudioPlayer audioPlayer = songIconPrefab_.GetComponent<C4_Shop_UI_AudioPlayer>();
            tempAudioPlayers[songIndex] = audioPlayer;

            // Each icon's audio player gets the song's preview clip and background cover ID. The
            // song's name sprite goes into the package prefab's matching songNames slot.
            audioPlayer.AudioSource.clip = concreteScriptableObject.songDataList[songIndex].songAudioPreview;

            audioPlayer.BGCoverSpriteID = concreteScriptableObject.songDataList[songIndex].BGCoverSpriteID;

            packageButtonsReference.songNames[songIndex].sprite = concreteScriptableObject.songDataList[songIndex].songNameSprite;
        }
        //C.instantiate song prefab(end) ---------------------
        packagePrefab.GetComponent<C4_ShopUI_PackagePrefabAnimator>().songIcons = songIcons;
        // The animator receives the icon objects and the AudioPlayersHolder receives the players,
        // both in songDataList order.
        packageHolderManager.audioPlayersHolder.audioPlayers = tempAudioPlayers;

        // The data holder also lives on the row root. It is shared with the buttons, so their
        // events refer to this package's data object.
        packageHolderManager.packageDataHolder = templateGameObject.AddComponent<C4_ShopUI_PackageDataHolder>();
        packageHolderManager.packageDataHolder.packageDataScriptableObject = concreteScriptableObject;



        packageButtonsReference.dataHolder = packageHolderManager.packageDataHolder;

        //register event handler 
        packageButtonsReference.onBuyButtonPressEvent += actionToBuyButtonPress;
        // Every row uses the base class handlers, and collapsing the detail view is handled as a
        // detail back press.
        packageButtonsReference.onDetailButtonPressEvent += actionToDetailButtonPress;

        C4_ShopUI_PackagePrefabAnimator packagePrefabAnimator = templateGameObject.GetComponentInChildren< C4_ShopUI_PackagePrefabAnimator>();
        packagePrefabAnimator.onCollapse += actionToDetailBackButtonPress;
        // B. instantiate package prefab (end) ----------------------

        //collect button colliders (for enabling/disabling buttons based on page behavior begin) ----------------------------
        
        allButtonsColliderInPackagePage.Add(packageButtonsReference.buyButtonHolder.GetComponentInChildren<BoxCollider2D>());
        allButtonsColliderInPackagePage.Add(packageButtonsReference.detailButtonHolder.GetComponentInChildren<BoxCollider2D>());
        // Each row adds three colliders (buy, detail, detail back) to the list used to switch the
        // page's buttons.
        allButtonsColliderInPackagePage.Add(packageButtonsReference.detailButtonBackHolder.GetComponentInChildren<BoxCollider2D>());

        //collect ends


        updateSingleBuyableObject(row);
    }
    #endregion

    #region Method for anim system (onDetailCollapseFinished(), onPushTargetRowToTopFinished())

    /// <summary>
    /// The base handling runs first, then scrolling on this row is restored, undoing the change
    /// made by PlayDetailAnimation.
    /// </summary>
    protected override void onDetailCollapseFinished(int row)
    {
        base.onDetailCollapseFinished(row);

        holderGameObjectList[row].GetComponent<C4_ShopUI_AudioPlayersHolder>().SetScrollable(true);
    }

    protected override void onPushTargetRowToTopFinished(int row, float pushSpeed)
    {
        base.onPushTargetRowToTopFinished(row, pushSpeed);

        // After the base work, the package animator expands the detail view at the same pushSpeed.
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_PackagePrefabAnimator>().Expand(pushSpeed);
    }
    #endregion

    #region Method for sound player (stopAudioAndPlayDefaultBGMIfDetailPackageSongIsNotAlreadyPlaying())

    /// <summary>
    /// Leaves audio alone when any of the row's songs is already playing; otherwise it asks the
    /// audio manager singleton to stop all players and continue the background music. For example,
    /// a row whose second of three songs is previewing keeps playing it, while a row with none
    /// playing, or with no songs, switches to the background music.
    /// </summary>
    private void stopAudioAndPlayDefaultBGMIfDetailPackageSongIsNotAlreadyPlaying(int targetRow)
    {
        C4_Shop_UI_AudioPlayer[] tempAduioPlayers = holderGameObjectList[targetRow].GetComponent<C4_ShopUI_AudioPlayersHolder>().audioPlayers;

        bool noSongIsPlaying = true;
        foreach (C4_Shop_UI_AudioPlayer tempAudioPlayer in tempAduioPlayers)
        {
            if (tempAudioPlayer.AudioSource.isPlaying)
            {
                noSongIsPlaying = false;
                break;
            }
        }

        if (noSongIsPlaying)
        {
            CSingleton<C4_Shop_UI_AudioManager>.Instance.StopAllAudioPlayerAndContinueBGM();
        }
    }
    #endregion

    #region Utility function for update flow (updateSingleBuyableObject())

    /// <summary>
    /// Rewrites only the row's name and price from the current data; song icons, clips and song
    /// name sprites set during creation are not touched. The (true) argument lets the holder
    /// manager be found even when it is inactive.
    /// </summary>
    public override void updateSingleBuyableObject(int row)
    {

        GameObject rowGameObject = holderGameObjectList[row];
        C4_ShopUI_PackageDataScriptableObject rowScriptableObject = concreteBuyableScriptableObjectList[row];
        C4_ShopUI_PackageHolderManager holderManager = rowGameObject.GetComponentInChildren<C4_ShopUI_PackageHolderManager>(true);

        // The row object is named here, including on first creation.
        rowGameObject.name = ("package - " + rowScriptableObject.packageNameString);

        C4_ShopUI_PackagePrefabButtonsReference packageButtonsReference = holderManager.packagePrefabButtonReference;

        packageButtonsReference.nameSprite.sprite = rowScriptableObject.packageNameSprite;
        packageButtonsReference.nameTextMesh.text = rowScriptableObject.packageNameString;

        packageButtonsReference.priceString.text = rowScriptableObject.packagePriceString;

        // Both the name sprite and the name text are filled, but only one is shown: the sprite
        // when the data has one, otherwise the text. For example, a package with no
        // packageNameSprite shows packageNameString in the text mesh.
        bool hasNameSprite = packageButtonsReference.nameSprite.sprite != null;

        if (hasNameSprite)
        {
            packageButtonsReference.nameSprite.gameObject.SetActive(true);
            packageButtonsReference.nameTextMesh.gameObject.SetActive(false);
        }
        else
        {
            packageButtonsReference.nameTextMesh.gameObject.SetActive(true);
            packageButtonsReference.nameSprite.gameObject.SetActive(false);
        }


    }
    #endregion
}
