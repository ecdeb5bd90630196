/*
 * Each frame, shifts this object left of its starting local position by half the width the
 * song-name sprite leaves unused within maxWidth, then sets a fixed scale.
 */
using UnityEngine;

public class C4_ShopUI_AutoScaleSongNameSprite : MonoBehaviour {

	public SpriteRenderer songNameSprite;

	public float maxWidth = 440f;
	public float StandardHeight = 98f;

	private Vector3 originalLocalPosition;

	void Start()
	{
		originalLocalPosition = transform.localPosition;
	}

	void Update()
	{
		float spriteWidth = songNameSprite.bounds.extents.x * 2f;
		float spriteHeight = songNameSprite.bounds.extents.y * 2f;

		float spareWidth = maxWidth - spriteWidth;

		Vector3 pos = originalLocalPosition;
		// For example, a 340-wide sprite leaves 100 spare, so x moves by -50; a sprite wider than
		// maxWidth moves it right.
		pos.x = pos.x - spareWidth/2;

		transform.localPosition = pos;

		transform.localScale = new Vector3(.45F, .45F, .45F);
	}
	

}
