/*
 * Writes the given item name into this object's own TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_ItemPage_SetItemName : MonoBehaviour
{
    public void SetItemName(string itemName)
    {
        GetComponent<TextMesh>().text = itemName;
    }
}
