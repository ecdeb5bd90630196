/*
 * Replaces the sprite on this object's own SpriteRenderer with the given one.
 */
using UnityEngine;

public class C4_ShopUI_SetNameSprite : MonoBehaviour
{
    public void SetNameSprite(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
