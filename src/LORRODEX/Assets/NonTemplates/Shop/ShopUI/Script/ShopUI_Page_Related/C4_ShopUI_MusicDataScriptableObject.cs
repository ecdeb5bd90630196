/*
 * Defines an asset for one event music purchase: its icon, its name as a sprite or fallback
 * string, the player's current level, price type and price text, and a preview clip. Five flags
 * mark which difficulty levels exist.
 */
using UnityEngine;

public class C4_ShopUI_MusicDataScriptableObject : C4_ShopUI_BuyableScriptableObject
{
    /// <summary>
    /// Five difficulty levels whose underlying values run 0 to 4 in declared order, so Casual is 0
    /// and Giga is 4; each level has a matching availability flag below.
    /// </summary>
    [SerializeField]
    public enum PlayerCurrentPlayingLevel
    {
        Casual, Normal, Hard, Mega, Giga
    }

    #region Properties

    #endregion

    #region Inspector Variable

    [Tooltip("a 201*201 icon")]
    [SerializeField]
    public Sprite musicIcon;
    [Tooltip("Left center anchor, if this is null, musicNameString will be used(render using TextMesh)")]
    [SerializeField]
    public Sprite musicNameSprite;
    [SerializeField]
    [Tooltip("back up, if musicNameSprite exists, this will be ignored")]
    public string musicNameString;
    [Tooltip("The playerCurrentPlayingLevel will be highlighted with level color")]
    [SerializeField]
    public PlayerCurrentPlayingLevel playerCurrentPlayingLevel;

    [SerializeField]
    [Tooltip("priceType of an event music purchase. either bit/frag")]
    public C4_ShopUI_PriceType.PriceType priceType;
    [Tooltip("The Price string to show for bit/frag. e.g. 3000")]
    [SerializeField]
    public string musicPrice;
    [SerializeField]
    [Tooltip("The AudioClip to play when user press the play button in event music page inside shopUI3.0")]
    public AudioClip previewMusic;
    /// <summary>
    /// All five flags start true, so a newly created asset marks every level as existing until it
    /// is unchecked in the Inspector.
    /// </summary>
    [SerializeField]
    [Tooltip("Did the casual level of this single music exist?")]
    public bool isCasualAvailable = true;
    [SerializeField]
    [Tooltip("Did the normal level of this single music exist?")]
    public bool isNormalAvailable = true;
    [Tooltip("Did the hard level of this single music exist?")]
    [SerializeField]
    public bool isHardAvailable = true;
    [SerializeField]
    [Tooltip("Did the mega level of this single music exist?")]
    public bool isMegaAvailable = true;
    [SerializeField]
    [Tooltip("Did the giga level of this single music exist?")]
    public bool isGigaAvailable = true;
    #endregion

    #region Instance Variable


    #endregion

    #region Unity Callback Function (OnEnable(), OnDisable(), Update())
    #endregion

    #region Private Member Function

    #endregion
}
