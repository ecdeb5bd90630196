/*
 * Each Update, which also runs in the editor, shows exactly one of the two buy buttons, chosen by
 * AlreadyPurchased.
 */
using UnityEngine;

[ExecuteInEditMode]
public class C4_ShopUI_BuyButtonManager : MonoBehaviour 
{
  public bool AlreadyPurchased;

  public GameObject originalBuyButton;
  public GameObject ownedBuyButton;

  void Update()
  {
    this.originalBuyButton.SetActive(!this.AlreadyPurchased);
    this.ownedBuyButton.SetActive(this.AlreadyPurchased);
	}


}
