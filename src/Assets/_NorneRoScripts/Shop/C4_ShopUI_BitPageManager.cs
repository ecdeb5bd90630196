/*
 * Builds and refreshes one shop row for each bit data asset. createSingleBuyableObject creates an
 * empty holder under this object at the row's height, instantiates the bit prefab inside it, adds
 * a data holder and connects the prefab's buy event to the base-class relay. It then fills the row
 * through updateSingleBuyableObject, which copies the name, the price and the data asset into it.
 */
using UnityEngine;

public class C4_ShopUI_BitPageManager : C4_ShopUI_BuyableObjectBaseManager<C4_ShopUI_BitPageManager, C4_ShopUI_BitDataScriptableObject>
{
    [SerializeField] public GameObject bitPrefab;
    /// <summary>
    /// Row spacing given to GetWorldHeight in place of DEFAULT_ROWHEIGHT, so bit rows use their own
    /// vertical pitch.
    /// </summary>
    [SerializeField] public int overrideRowHeight = 189;

    protected override void createSingleBuyableObject(int row)
    {
        GameObject holder = new GameObject();

        holderGameObjectList[row] = (holder);

        Vector3 holderIniPosition = new Vector3(0, C4_ShopUI_Utility.GetWorldHeight(row, overrideRowHeight), 0);

        holder.transform.parent = base.transform;
        holder.transform.localPosition = holderIniPosition;

        GameObject bitHolder = Instantiate(bitPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        bitHolder.transform.parent = holder.transform;
        bitHolder.transform.localPosition = new Vector3(960, 0, 1);


        C4_ShopUI_BitDataHolder dataHolder = holder.AddComponent<C4_ShopUI_BitDataHolder>();

        // The search runs from the holder, so it finds the component inside the prefab instance
        // that was just parented under it. The buttons then share the row's data holder.
        var bitPrefabButtonsRef = holder.GetComponentInChildren<C4_ShopUI_BitPrefabButtonsReference>();
        bitPrefabButtonsRef.dataHolder = dataHolder;

        bitPrefabButtonsRef.onBuyButtonPressEvent += actionToBuyButtonPress;

        updateSingleBuyableObject(row);


    }

    public override void updateSingleBuyableObject(int row)
    {
        holderGameObjectList[row].name = "bit - " + concreteBuyableScriptableObjectList[row].bitName;

        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_BitPage_SetBitName>(true).SetBitName(concreteBuyableScriptableObjectList[row].bitName);
        holderGameObjectList[row].GetComponentInChildren<C4_ShopUI_BitPage_SetBitPrice>(true).SetPrice(concreteBuyableScriptableObjectList[row].bitPrice);

        holderGameObjectList[row].GetComponent<C4_ShopUI_BitDataHolder>().bitDataScriptableObject = concreteBuyableScriptableObjectList[row];
    }
}
