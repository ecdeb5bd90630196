/*
 * Abstract data asset base for shop entries, holding the UID used to look an entry up and a flag
 * marking the entry as fully bought.
 */
using UnityEngine;

public abstract class C4_ShopUI_BuyableScriptableObject : ScriptableObject
{
  [Tooltip("The Global Unique ID for an event music purchase, any search will rely on this UID")]
  [SerializeField]
  public string UID;

  [SerializeField]
  [Tooltip("indicate whether a buyable object (a row) has been fully purchased, " +
    "a row will be darkened if this is true " + 
    "And a update is called")]
  public bool alreadyFullyPurchased = false;
}
