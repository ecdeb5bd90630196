/*
 * Attaches a package data scriptable object reference to a game object.
 */
using UnityEngine;

public class C4_ShopUI_PackageDataHolder : MonoBehaviour
{
    public C4_ShopUI_PackageDataScriptableObject packageDataScriptableObject;
    
}
