/*
 * Switches a price display between two icons. The Bit value activates the bit prefab and hides the
 * frag sprite; any other value, such as Frag, does the reverse.
 */
using UnityEngine;

public class C4_ShopUI_PriceType
{
    public enum PriceType
    {
        Bit,
        Frag
    }
}
public class C4_ShopUI_SetPriceTypeIcon : MonoBehaviour
{
    public SpriteRenderer fragSpriteRenderer;
    public GameObject bitPrefab;
    
    public void SetPriceTypeIcon(C4_ShopUI_PriceType.PriceType priceType)
    {
        if (priceType == C4_ShopUI_PriceType.PriceType.Bit)
        {
            bitPrefab.SetActive(true);
            fragSpriteRenderer.enabled = false;
        }
        else
        {
            bitPrefab.SetActive(false);
            fragSpriteRenderer.enabled = true;
        }
    }   
}
