using UnityEngine;

//this is for non music background track, is just a generic backgound track
public class C4_ShopUI_BitDataHolder : MonoBehaviour 
{
  public C4_ShopUI_BitDataScriptableObject bitDataScriptableObject;
}
