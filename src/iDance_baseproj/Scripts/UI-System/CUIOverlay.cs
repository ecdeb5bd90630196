/*
 * Lets a derived overlay ask its assigned layer to remove it.
 */
using UnityEngine;

public class CUIOverlay : MonoBehaviour {
    public CUILayer layer;
    protected void removeFromLayer()
    {
        layer.RemoveOverlay(this);
    }
}
