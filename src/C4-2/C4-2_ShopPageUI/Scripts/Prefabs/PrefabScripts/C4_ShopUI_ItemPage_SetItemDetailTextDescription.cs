/*
 * Writes the given item detail text into this object's own TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_ItemPage_SetItemDetailTextDescription : MonoBehaviour
{
    public void SetItemDetail(string itemDetail)
    {
        GetComponent<TextMesh>().text = itemDetail;
    }
}
