/*
 * Builds and refreshes one shop row for each music data asset. createSingleBuyableObject places an
 * empty holder at the row's default height and instantiates the music prefab in it. It adds
 * audio-player and data holder components to the holder, gives them and the prefab's child
 * components to its holder manager, connects the buy event and calls updateSingleBuyableObject.
 * The update copies name, price, level info, preview clip and icon from the asset into the row,
 * and UpdateAllPrefabs can call it again later.
 */
using UnityEngine;

public class C4_ShopUI_MusicPageManager : C4_ShopUI_BuyableObjectBaseManager<C4_ShopUI_MusicPageManager, C4_ShopUI_MusicDataScriptableObject>
{
    [SerializeField] GameObject musicPrefab;

    protected override void createSingleBuyableObject(int row)
    {
        GameObject holder = new GameObject();
        holderGameObjectList[row] = (holder);
        
        Vector3 holderIniPosition = new Vector3(0, C4_ShopUI_Utility.GetWorldHeight(row, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT), 0);

        holder.transform.parent = base.transform;
        holder.transform.localPosition = holderIniPosition;

        GameObject musicHolder = Instantiate(musicPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        musicHolder.transform.parent = holder.transform;
        // The prefab sits at x = 960, z = 1 inside its holder, the same offset the bit page uses;
        // the holder supplies the row height.
        musicHolder.transform.localPosition = new Vector3(960, 0, 1);

        var holderManager = musicHolder.GetComponent<C4_ShopUI_MusicHolderManager>();
        // Both components go on the holder rather than the prefab. The base culling loop looks up
        // C4_ShopUI_AudioPlayersHolder on the holder to silence rows leaving the screen.
        holderManager.audioPlayersHolder = holder.AddComponent<C4_ShopUI_AudioPlayersHolder>();
        holderManager.musicDataHolder = holder.AddComponent<C4_ShopUI_MusicDataHolder>();
        // These are searched from the holder manager, so each row binds to the player and sprite
        // switcher inside its own prefab instance.
        holderManager.audioPlayer = holderManager.GetComponentInChildren<C4_Shop_UI_AudioPlayer>();
        holderManager.switchSpriteScript = holderManager.GetComponentInChildren<C4_ShopUI_SongIconSwitchSprite>();

        holderManager.musicPrefabbuttonsRef.onBuyButtonPressEvent += actionToBuyButtonPress;

        updateSingleBuyableObject(row);
    }
    
    public override void updateSingleBuyableObject(int row)
    {
        var holder = holderGameObjectList[row];
        var buyData = concreteBuyableScriptableObjectList[row];

        var holderManager = holder.GetComponentInChildren<C4_ShopUI_MusicHolderManager>(true);
        holder.name = "music - " + buyData.musicNameString;

        holderManager.setNameTextMeshScript.SetName(buyData.musicNameString);
        
        // The text name is always set, but when a name sprite exists it is shown instead. Exactly
        // one of the two name objects ends up active.
        if (concreteBuyableScriptableObjectList[row].musicNameSprite != null)
        {
            holderManager.setNameSpriteScript.SetNameSprite(buyData.musicNameSprite);
            holderManager.setNameSpriteScript.gameObject.SetActive(true);
            holderManager.setNameTextMeshScript.gameObject.SetActive(false);
        }
        else
        {
            holderManager.setNameTextMeshScript.gameObject.SetActive(true);
            holderManager.setNameSpriteScript.gameObject.SetActive(false);
        }


        holderManager.setPriceTypeIconScript.SetPriceTypeIcon(buyData.priceType);
        holderManager.setPriceStringScript.SetPriceString(concreteBuyableScriptableObjectList[row].musicPrice);

        holderManager.musicLevelController.setEventMusicCurrentLevel(buyData.playerCurrentPlayingLevel);

        var isC = buyData.isCasualAvailable;
        var isN = buyData.isNormalAvailable;
        var isH = buyData.isHardAvailable;
        var isM = buyData.isMegaAvailable;
        var isG = buyData.isGigaAvailable;

        holderManager.musicLevelController.setEventMusicAvailableLevel(isC, isN, isH, isM, isG);

        holderManager.audioPlayer.AudioSource.clip = buyData.previewMusic;
        // Each update replaces the holder's player array with a new one-element array containing
        // this row's player.
        holderManager.audioPlayersHolder.audioPlayers = new C4_Shop_UI_AudioPlayer[] { holderManager.audioPlayer };
        holderManager.switchSpriteScript.SetSprite(buyData.musicIcon);
        holderManager.musicDataHolder.musicDataScriptableObject = concreteBuyableScriptableObjectList[row];
        // Re-linked on every update, so the buttons point at this row's data holder, which now
        // holds the current asset.
        holderManager.musicPrefabbuttonsRef.dataHolder = holderManager.musicDataHolder;
        
    }
}
