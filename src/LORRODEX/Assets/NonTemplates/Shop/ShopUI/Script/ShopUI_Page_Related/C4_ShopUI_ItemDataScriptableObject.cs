/*
 * Defines an asset for one shop item: its name, 201 by 201 sprite, price type, price text and a
 * list of descriptions keyed by language. Each DescriptionInfo pairs one language with a preview
 * text and a detail that is shown either as text or, when assigned, as a sprite.
 */
using UnityEngine;

public class C4_ShopUI_ItemDataScriptableObject : C4_ShopUI_BuyableScriptableObject
{
    [System.Serializable]
    public struct DescriptionInfo
    {
        [SerializeField]
        public C4_ShopUI_MultiLangManager.Language language;
        [Tooltip("a short description text before user press the detail button of an item")]
        [SerializeField]
        public string itemPreviewDescription;
        [Tooltip("Detail description text shown after the detail button is pressed in item page\n\nOnly useful if Item Detail Description Sprite is null.\n\n use \\n to add newline")]
        [SerializeField]
        public string itemDetailDescriptionText;
        [Tooltip("A top left anchor sprite shown after the detail button is pressed in item page.\n\nIf this is assigned(not none), Item Detail Description Text will be ignored.")]
        [SerializeField]
        public Sprite itemDetailDescriptionSprite;
    }

    #region Properties

    #endregion

    #region Inspector Variable

    [SerializeField]
    [Tooltip("the string shown for an item's name")]
    public string itemName;

    [SerializeField]
    [Tooltip("a 201*201 sprite for an item")]
    public Sprite itemSprite;

    [Tooltip("either bit/frag")]
    [SerializeField]
    public C4_ShopUI_PriceType.PriceType itemPriceType;
    /// <summary>
    /// Kept as a string, so the label is shown as typed and is never parsed as a number here.
    /// </summary>
    [SerializeField]
    [Tooltip("the string for an item's price. e.g. HKD 15.00")]
    public string itemPrice;

    /// <summary>
    /// Public, so Unity serializes it without SerializeField; the array accepts any length, and
    /// nothing here stops two entries from sharing a language.
    /// </summary>
    public DescriptionInfo[] descriptionInfoList;

    #endregion

    #region Instance Variable

    #endregion

    #region Unity Callback Function (OnEnable(), OnDisable(), Update())

    #endregion
}
