/*
 * Writes the given preview text into this object's own TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_ItemPage_SetItemPreviewDescription : MonoBehaviour
{
    public void SetItemDetail(string itemDetail)
    {
        GetComponent<TextMesh>().text = itemDetail;
    }
}
