/*
 * Writes the given string into the TextMesh on this same object.
 */
using UnityEngine;

public class C4_ShopUI_BitPage_SetBitName : MonoBehaviour {
  public void SetBitName(string bitName)
  {
    this.GetComponent<TextMesh>().text = bitName;
  }
}
