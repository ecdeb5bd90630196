/*
 * Attaches a music data scriptable object reference to a game object.
 */
using UnityEngine;

public class C4_ShopUI_MusicDataHolder : MonoBehaviour
{
    public C4_ShopUI_MusicDataScriptableObject musicDataScriptableObject;
}
