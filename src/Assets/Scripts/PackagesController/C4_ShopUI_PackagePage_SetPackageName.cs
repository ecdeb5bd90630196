/*
 * Writes the given package name into this object's TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_PackagePage_SetPackageName : MonoBehaviour {

	public void SetPackageName(string packageName)
	{
		TextMesh textMesh = GetComponent<TextMesh> ();
		textMesh.text = packageName;
	}
}
