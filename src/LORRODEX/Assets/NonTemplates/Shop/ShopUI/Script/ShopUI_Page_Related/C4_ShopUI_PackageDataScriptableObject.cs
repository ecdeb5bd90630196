/*
 * Defines an asset for a purchasable package of songs: a name as a sprite or fallback string, a
 * price string and an array of SongData entries. Each SongData holds a song's name sprite, icon,
 * looping preview clip, level and the ID of a full-screen background image.
 */
using UnityEngine;

public class C4_ShopUI_PackageDataScriptableObject : C4_ShopUI_BuyableScriptableObject
{
    [System.Serializable]
    public struct SongData
    {
        /// <summary>
        /// Separate from the music asset's level enum; the values follow the same order, 0 for easy
        /// up to 4 for giga, but the first is named easy rather than Casual.
        /// </summary>
        public enum Level { easy, normal, hard, mega, giga }

        [Tooltip("center anchor, if this is null, songNameString will be used(render using TextMesh)")]
        [SerializeField]
        public Sprite songNameSprite;
        [Tooltip("201*201 sprite icon")]
        [SerializeField]
        public Sprite songIconSprite;
        [Tooltip("should be able to loop, a short audio preview when user press the song icon play button")]
        [SerializeField]
        public AudioClip songAudioPreview;
        [Tooltip("the level icon shown when detail button is pressed")]
        [SerializeField]
        public Level level;
        [Tooltip("will use ID to load a 1920*1080, center anchor. when package detail button is pressed, BG image will switch to this image")]
        [SerializeField]
        public string BGCoverSpriteID;

    }

    #region Properties
    #endregion

    #region Inspector Variable
    /// <summary>
    /// The array length is set in the Inspector and is not checked by this class.
    /// </summary>
    [Tooltip("can be 1~4 song(s), packed into a package")]
    [SerializeField]
    public SongData[] songDataList;
    [Tooltip("back up, if packageNameSprite is null, this will be used(render using TextMesh)")]
    [SerializeField]
    public string packageNameString;
    [Tooltip("left anchor, if this is null, packageNameString will be used(render using TextMesh)")]
    [SerializeField]
    public Sprite packageNameSprite;
    [Tooltip("the string shown for price. e.g. HKD 00000000.00")]
    [SerializeField]
    public string packagePriceString;

    #endregion

    #region Instance Variable


    #endregion

    #region Unity Callback Function (OnEnable(), OnDisable(), Update())

    #endregion

    #region Private Member Function

    #endregion

}
