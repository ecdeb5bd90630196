/*
 * Builds and refreshes the item shop page, one row per entry of
 * concreteBuyableScriptableObjectList. createSingleBuyableObject assembles a row from an empty
 * holder, a text prefab and an icon prefab. It stores the item data on the row, wires the buy,
 * detail and collapse callbacks to the base class handlers, and records the row's button
 * colliders. updateSingleBuyableObject rewrites an existing row in place from the same list. Both
 * methods pick description text and the detail sprite through getDescriptionText and
 * getDescriptionSprite, which read the current language from the C4_ShopUI_MultiLangManager
 * singleton when they are called, so a language change shows only after rows are updated. When a
 * row has been pushed to the top, its animator expands it.
 */
using UnityEngine;

public class C4_ShopUI_ItemPageManager : C4_ShopUI_BuyableObjectBaseManagerWithDefailButton
    <C4_ShopUI_ItemPageManager, C4_ShopUI_ItemDataScriptableObject>
{
    #region Properties
    #endregion

    #region Inspector Variable

    /// <summary>
    /// Both prefabs are instantiated once per row. The text prefab must contain the four setter
    /// components used in createSingleBuyableObject, and the icon prefab a
    /// C4_ShopUI_SongIconSwitchSprite, because their methods are called on whatever
    /// GetComponentInChildren returns.
    /// </summary>
    public GameObject itemIconPrefab;
    public GameObject itemNonIconPrefab;

    #endregion

    #region Instance Variable

    #endregion

    #region Unnamed Region
    #endregion

    #region Utility function (createSingleBuyableObject())

    /// <summary>
    /// Expects row to index both concreteBuyableScriptableObjectList and an existing slot in
    /// holderGameObjectList. The row is an empty parent named after the item, and everything else
    /// is instantiated under it, so moving or deactivating the holder moves or hides the whole row.
    /// </summary>
    protected override void createSingleBuyableObject(int row)
    {
        //set name
        GameObject rowGameObject = new GameObject("item - " + concreteBuyableScriptableObjectList[row].itemName);

        //store row GO
        holderGameObjectList[row] = rowGameObject;

        //set position
        Vector3 position = new Vector3(0, C4_ShopUI_Utility.GetWorldHeight(row, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT), 0);
        // Parenting happens before localPosition is set, so the row sits relative to this manager
        // at the height C4_ShopUI_Utility returns for this row index.
        rowGameObject.transform.parent = this.transform;
        rowGameObject.transform.localPosition = position;

        //instantiate item"NoIcon.prefab"
        GameObject itemNonIconPrefab_ = GameObject.Instantiate(itemNonIconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // The text prefab is placed at x 960 with z 1, a different depth from the icon prefab's z
        // -5.
        itemNonIconPrefab_.transform.parent = rowGameObject.transform;
        itemNonIconPrefab_.transform.localPosition = new Vector3(960, 0, 1);

        // Name, price-type icon, price and preview description are written through components
        // found anywhere under the text prefab. The preview uses the language that is current at
        // this moment.
        itemNonIconPrefab_.GetComponentInChildren<C4_ShopUI_ItemPage_SetItemName>().SetItemName(concreteBuyableScriptableObjectList[row].itemName);
        itemNonIconPrefab_.GetComponentInChildren<C4_ShopUI_SetPriceTypeIcon>().SetPriceTypeIcon(concreteBuyableScriptableObjectList[row].itemPriceType);
        itemNonIconPrefab_.GetComponentInChildren<C4_ShopUI_ItemPage_SetItemPrice>().SetItemPrice(concreteBuyableScriptableObjectList[row].itemPrice);
        itemNonIconPrefab_.GetComponentInChildren<C4_ShopUI_ItemPage_SetItemPreviewDescription>().SetItemDetail(getDescriptionText(concreteBuyableScriptableObjectList[row], DescriptionTextType.Preview));
  
        //instantiate item"Icon.prefab"
        GameObject itemIconPrefab_ = GameObject.Instantiate(itemIconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        itemIconPrefab_.transform.parent = rowGameObject.transform;
        itemIconPrefab_.transform.localPosition = new Vector3(149, 0, -5);

        C4_ShopUI_SongIconSwitchSprite songIconSwitchSprite = itemIconPrefab_.GetComponentInChildren<C4_ShopUI_SongIconSwitchSprite>();

        // The icon prefab shows the item's own sprite.
        songIconSwitchSprite.SetSprite(concreteBuyableScriptableObjectList[row].itemSprite);

        //store data into row GO
        C4_ShopUI_ItemDataHolder dataHolder = rowGameObject.AddComponent<C4_ShopUI_ItemDataHolder>();
        // The data holder sits on the row root, which is where updateSingleBuyableObject later
        // finds it with GetComponent.
        dataHolder.itemDataScriptableObject = concreteBuyableScriptableObjectList[row];

        //register events
        C4_ShopUI_ItemPrefabButtonsReference itemButtonsReference = dataHolder.GetComponentInChildren<C4_ShopUI_ItemPrefabButtonsReference>();
        // The search covers the whole row, so either prefab may supply the buttons component. The
        // component gets the data holder, and its buy and detail events go to the base class
        // handlers, which every row shares.
        itemButtonsReference.dataHolder = dataHolder;
        itemButtonsReference.onBuyButtonPressEvent += actionToBuyButtonPress;
        itemButtonsReference.onDetailButtonPressEvent += actionToDetailButtonPress;

        //subscribe detail back func ptr
        C4_ShopUI_ItemPrefabAnimator itemPrefabAnimator = rowGameObject.GetComponentInChildren<C4_ShopUI_ItemPrefabAnimator>();
        // Collapsing the detail view is handled the same way as pressing the detail back button.
        itemPrefabAnimator.onCollapse += actionToDetailBackButtonPress;
        itemPrefabAnimator.detailDescriptionSprite.sprite = getDescriptionSprite(concreteBuyableScriptableObjectList[row]);

        // The detail area shows either the language's sprite or, when that is null, the detail
        // text. For example, an entry with no detail sprite gets its detail text, while an entry
        // with a sprite gets empty text and its MeshRenderer switched off.
        if (itemPrefabAnimator.detailDescriptionSprite.sprite == null)
        {
            itemPrefabAnimator.detailDescriptionText.text = getDescriptionText(concreteBuyableScriptableObjectList[row], DescriptionTextType.Detail);
        }
        else
        {
            itemPrefabAnimator.detailDescriptionText.text = string.Empty;
            itemPrefabAnimator.detailDescriptionText.GetComponent<MeshRenderer>().enabled = false;
        }

        //collect button colliders (for enabling/disabling buttons based on page behavior begin) ----------------------------
        allButtonsColliderInPackagePage.Add(itemButtonsReference.buyButtonHolder.GetComponentInChildren<BoxCollider2D>());
        // Each row adds three colliders (buy, detail, detail back), so the list grows by three per
        // created row.
        allButtonsColliderInPackagePage.Add(itemButtonsReference.detailButtonHolder.GetComponentInChildren<BoxCollider2D>());
        allButtonsColliderInPackagePage.Add(itemButtonsReference.detailButtonBackHolder.GetComponentInChildren<BoxCollider2D>());
        //collect ends
    }
    #endregion

    #region Method for anim system (onPushTargetRowToTopFinished())

    /// <summary>
    /// The base handling runs first. This row's detail view is then expanded with the same
    /// pushSpeed.
    /// </summary>
    protected override void onPushTargetRowToTopFinished(int row, float pushSpeed)
    {
        base.onPushTargetRowToTopFinished(row, pushSpeed);

        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_ItemPrefabAnimator>().Expand(pushSpeed);
    }
    #endregion

    #region Utility function for update flow (updateSingleBuyableObject())
    /// <summary>
    /// Refreshes an already created row in place from concreteBuyableScriptableObjectList[row] and
    /// instantiates nothing. The (true) argument makes each search include inactive children, so
    /// objects hidden at the time are still updated.
    /// </summary>
    public override void updateSingleBuyableObject(int row)
    {
        holderGameObjectList[row].name = ("item - " + concreteBuyableScriptableObjectList[row].itemName);

        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_ItemPage_SetItemName>(true).SetItemName(concreteBuyableScriptableObjectList[row].itemName);
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_SetPriceTypeIcon>(true).SetPriceTypeIcon(concreteBuyableScriptableObjectList[row].itemPriceType);
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_ItemPage_SetItemPrice>(true).SetItemPrice(concreteBuyableScriptableObjectList[row].itemPrice);
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_ItemPage_SetItemPreviewDescription>(true).SetItemDetail(getDescriptionText(concreteBuyableScriptableObjectList[row], DescriptionTextType.Preview));
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_SongIconSwitchSprite>(true).SetSprite(concreteBuyableScriptableObjectList[row].itemSprite);
        holderGameObjectList[row].GetComponent<C4_ShopUI_ItemDataHolder>().itemDataScriptableObject = concreteBuyableScriptableObjectList[row];

        C4_ShopUI_ItemPrefabAnimator itemPrefabAnimator = holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_ItemPrefabAnimator>(true);
        itemPrefabAnimator.detailDescriptionSprite.sprite = getDescriptionSprite(concreteBuyableScriptableObjectList[row]);
        if (itemPrefabAnimator.detailDescriptionSprite.sprite == null)
        {
            itemPrefabAnimator.detailDescriptionText.text = getDescriptionText(concreteBuyableScriptableObjectList[row], DescriptionTextType.Detail);
            // The renderer is switched back on because an earlier create or update may have
            // disabled it when the row had a detail sprite.
            itemPrefabAnimator.detailDescriptionText.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            itemPrefabAnimator.detailDescriptionText.text = string.Empty;
            itemPrefabAnimator.detailDescriptionText.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    #region Private utility function (getDescriptionText(), getDescriptionSprite())
    /// <summary>
    /// Selects which of the two text fields getDescriptionText returns.
    /// </summary>
    enum DescriptionTextType
    {
        Preview, Detail
    }
    /// <summary>
    /// Scans descriptionInfoList in order and answers from the first entry whose language equals
    /// LanguageOption. If two entries share a language, the earlier one wins.
    /// </summary>
    private string getDescriptionText(C4_ShopUI_ItemDataScriptableObject rowScriptableObject, DescriptionTextType descriptionTextType = DescriptionTextType.Preview)
    {
        C4_ShopUI_MultiLangManager.Language currentLanguage = CSingleton<C4_ShopUI_MultiLangManager >.Instance.LanguageOption;

        foreach (C4_ShopUI_ItemDataScriptableObject.DescriptionInfo descriptionInfo in rowScriptableObject.descriptionInfoList)
        {
            if (descriptionInfo.language == currentLanguage)
            {
                switch (descriptionTextType)
                {
                    case DescriptionTextType.Preview: return descriptionInfo.itemPreviewDescription;
                    // A backslash followed by n in stored detail text becomes a real line break,
                    // so data typed as A\nB shows on two lines.
                    case DescriptionTextType.Detail: return descriptionInfo.itemDetailDescriptionText.Replace("\\n","\n");
                }
            }
        }

        // If the list is empty or has no entry for the current language, the method logs an error
        // and returns an empty string, so the row shows blank text.
        Debug.LogError("New lang text data not found!!!");
        return string.Empty;
    }

    /// <summary>
    /// Uses the same first-match lookup as getDescriptionText. Callers treat a null result as a
    /// signal to show the detail text instead.
    /// </summary>
    private Sprite getDescriptionSprite(C4_ShopUI_ItemDataScriptableObject rowScriptableObject)
    {
        C4_ShopUI_MultiLangManager.Language currentLanguage = CSingleton<C4_ShopUI_MultiLangManager >.Instance.LanguageOption;

        foreach (C4_ShopUI_ItemDataScriptableObject.DescriptionInfo descriptionInfo in rowScriptableObject.descriptionInfoList)
        {
            if (descriptionInfo.language == currentLanguage)
            {
                return descriptionInfo.itemDetailDescriptionSprite;
            }
        }

        // Only the no-entry case logs an error. A matching entry whose sprite is unset also
        // returns null, but without a log.
        Debug.LogError("New lang sprite data not found!!!");
        return null;
    }
    #endregion



    #endregion
}
