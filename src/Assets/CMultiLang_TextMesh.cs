/*
 * Fills the TextMesh with the localized string for ID on Start and whenever the object is enabled.
 */
using UnityEngine;

public class CMultiLang_TextMesh : MonoBehaviour {
    public TextMesh sp;
    public string ID;

    // Use this for initialization
	void Start () {
        ResetLanguage();
    }
    void OnEnable() {
        ResetLanguage();
    }
    public void ResetLanguage(){
        sp.text = CMultiLangMgr.getString(ID);
    }
}
