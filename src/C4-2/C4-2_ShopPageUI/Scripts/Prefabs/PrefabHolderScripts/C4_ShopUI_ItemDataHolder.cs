/*
 * Attaches an item data scriptable object reference to a game object.
 */
using UnityEngine;

public class C4_ShopUI_ItemDataHolder : MonoBehaviour
{
    public C4_ShopUI_ItemDataScriptableObject itemDataScriptableObject;
}
