/*
 * Replaces the sprite on this object's own SpriteRenderer with the given one.
 */
using UnityEngine;

public class C4_ShopUI_SongIconSwitchSprite : MonoBehaviour
{
    public void SetSprite(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
