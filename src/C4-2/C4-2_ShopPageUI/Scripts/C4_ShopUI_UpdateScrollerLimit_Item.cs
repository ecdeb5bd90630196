/*
 * Reports the item page's row count as the length of its manager's buyable object array.
 */
using UnityEngine;

public class C4_ShopUI_UpdateScrollerLimit_Item : C4_ShopUI_UpdateScrollerLimit
{
    public C4_ShopUI_ItemPageManager itemPagemanager;

    protected override int updateRowCountToUse()
    {
        return itemPagemanager.concreteBuyableScriptableObjectList.Length;
    }
}
