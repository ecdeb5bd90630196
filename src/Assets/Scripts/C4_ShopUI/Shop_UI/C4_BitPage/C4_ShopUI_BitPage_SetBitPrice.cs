/*
 * Shows the given price string in this object's TextMesh component.
 */
using UnityEngine;

public class C4_ShopUI_BitPage_SetBitPrice : MonoBehaviour {
  public void SetPrice(string bitPrice)
  {
    this.GetComponent<TextMesh>().text = bitPrice;
  }
}
