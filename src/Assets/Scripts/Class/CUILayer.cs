/*
 * A single overlay layer that stacks message boxes on a dedicated canvas and camera. messageBox
 * creates a box from one of two prefabs, then either pushes it onto the visible list or queues it
 * hidden. resetLayer spaces the visible layers in depth and, once the list is empty, shows the
 * next queued box. It also turns the camera and canvas off whenever nothing is shown. Overlays get
 * a reference to this layer and leave the list through RemoveOverlay. The static wrappers depend
 * on Awake having set g_instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CUILayer : MonoBehaviour {
    [SerializeField]
    private GameObject canvasGO;
    [SerializeField]
    private GameObject messageBoxPf;
    [SerializeField]
    private GameObject messageBoxLoadingPf;
    [SerializeField]
    private GameObject cameraGO;

    //singleton
    static private CUILayer g_instance = null;

    private List<CUIOverlay> _layers;
    private Queue<CUIOverlay> _layerQueue;

    /// <summary>
    /// The first instance becomes the singleton; later ones destroy only this component and keep
    /// their GameObject.
    /// </summary>
    void Awake() {
        if (g_instance == null) {
            g_instance = this;
        }
        else {
            Destroy(this);
            return;
        }

        _layers = new List<CUIOverlay>();
        _layerQueue = new Queue<CUIOverlay>();

        resetLayer();
    }

    void Start () {  
    }

    private void resetLayer() {
        for (int i = 0; i < _layers.Count; ++i) {
            // Depth is (Count - i) * 100, so three layers get z 300, 200 and 100; the newest layer
            // gets the smallest z.
            _layers[i].transform.localPosition = new Vector3(0, 0, (_layers.Count - i) * 100);
        }

        // Queued boxes show only when no layer is visible, one at a time; the recursive call
        // places the promoted box in depth.
        if (_layers.Count == 0 && _layerQueue.Count > 0) {
            CUIOverlay ovl = _layerQueue.Dequeue();
            if (ovl != null) {
                ovl.gameObject.SetActive(true);
                _layers.Add(ovl);
                resetLayer();
            }
        }

        if (_layers.Count == 0) {
            cameraGO.SetActive(false);
            canvasGO.SetActive(false);
        }
        else {
            cameraGO.SetActive(true);
            canvasGO.SetActive(true);
        }
    }

    public void RemoveOverlay(CUIOverlay overlay) {
        _layers.Remove(overlay);
        resetLayer();
    }

    public CUI_MessageBox messageBox(string text, CUI_MessageBox.MB_Type type, CUI_MessageBox.DAction action, bool queue) {
        CUI_MessageBox mb = null;
        GameObject newObj = null;

        // OK and YES_NO use the button prefab at 1000x500; other types use the loading prefab at
        // 500x325.
        if (type == CUI_MessageBox.MB_Type.OK ||
           type == CUI_MessageBox.MB_Type.YES_NO) {

            newObj = Instantiate(messageBoxPf);
            newObj.transform.parent = this.canvasGO.transform;
            mb = newObj.GetComponent<CUI_MessageBox>();
            mb.setup(text, type, new Vector2(1000, 500), action);
            mb.layer = this;
        }
        else {
            newObj = Instantiate(messageBoxLoadingPf);
            newObj.transform.parent = this.canvasGO.transform;
            mb = newObj.GetComponent<CUI_MessageBox>();
            mb.setup(text, type, new Vector2(500, 325), action);
            mb.layer = this;
        }

        // A queued box stays inactive until resetLayer promotes it.
        if (queue) {
            newObj.SetActive(false);
            _layerQueue.Enqueue(mb);
            resetLayer();
        }
        else {
            _layers.Add(mb);
            resetLayer();
        }

        return mb;
    }

    static public CUI_MessageBox MessageBox(string text, CUI_MessageBox.MB_Type type, CUI_MessageBox.DAction action, bool queue) {
        return g_instance.messageBox(text, type, action, queue);
    }  

    static public CUI_MessageBox MessageBox(string text, CUI_MessageBox.MB_Type type, CUI_MessageBox.DAction action) {
        return g_instance.messageBox(text, type, action, false);
    }

    static public CUI_MessageBox MessageBoxOK(string text) {
        return g_instance.messageBox(text, CUI_MessageBox.MB_Type.OK, delegate(CUI_MessageBox mb, CUI_MessageBox.MB_ActionType t) {
            mb.Dismiss();
        }, false);
    }

    /// <summary>
    /// This box has no buttons, so the caller must keep the returned box and dismiss it, as
    /// CGooglePlayGameMgr does.
    /// </summary>
    static public CUI_MessageBox MessageBoxNoBtn(string text) {
        return g_instance.messageBox(text, CUI_MessageBox.MB_Type.NONE, delegate(CUI_MessageBox mb, CUI_MessageBox.MB_ActionType t) {
            mb.Dismiss();
        }, false);
    }
}
