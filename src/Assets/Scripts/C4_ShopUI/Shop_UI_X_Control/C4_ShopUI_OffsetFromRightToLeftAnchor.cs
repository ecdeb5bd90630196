/*
 * Moves this object right of its starting local position by songNameSprite's full sprite width,
 * once. Until that renderer is assigned, Update keeps checking every frame.
 */
using UnityEngine;

public class C4_ShopUI_OffsetFromRightToLeftAnchor : MonoBehaviour 
{
  public SpriteRenderer songNameSprite;

  Vector3 originalLocalPosition;
	void Start()
  {
    this.originalLocalPosition = this.transform.localPosition;
  }

	void Update()
  {
    if(this.songNameSprite != null)
    {
      float spriteWidth = this.songNameSprite.sprite.bounds.extents.x * 2f;

      Vector3 pos = this.originalLocalPosition;
      pos.x += spriteWidth;
      this.transform.localPosition = pos;

      this.enabled = false;
    }
  }
}
