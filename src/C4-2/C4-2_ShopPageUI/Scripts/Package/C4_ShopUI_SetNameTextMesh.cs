/*
 * Writes the given name into this object's own TextMesh.
 */
using UnityEngine;

public class C4_ShopUI_SetNameTextMesh : MonoBehaviour
{
    public void SetName(string nameString)
    {
        GetComponent<TextMesh>().text = nameString;
    }
}
