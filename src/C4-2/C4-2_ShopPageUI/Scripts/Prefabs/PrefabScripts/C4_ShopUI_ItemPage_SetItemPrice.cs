/*
 * Writes the given price string into this object's own TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_ItemPage_SetItemPrice : MonoBehaviour
{
    public void SetItemPrice(string itemPrice)
    {
        GetComponent<TextMesh>().text = itemPrice;
    }
}
