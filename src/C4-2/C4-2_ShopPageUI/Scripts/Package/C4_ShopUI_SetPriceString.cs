/*
 * Writes the given price string into this object's own TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_SetPriceString : MonoBehaviour
{
    public void SetPriceString(string priceString)
    {
        GetComponent<TextMesh>().text = priceString;
    }
}
