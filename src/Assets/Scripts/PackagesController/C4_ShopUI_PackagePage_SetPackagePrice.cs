/*
 * Writes the given package price into this object's TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_PackagePage_SetPackagePrice : MonoBehaviour {

	public void SetPackagePrice(string packagePrice)
	{
		TextMesh textMesh = GetComponent<TextMesh> ();
		textMesh.text = packagePrice;
	}
}
