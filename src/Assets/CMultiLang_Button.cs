/*
 * Sets a CUI_Button's up and down sprites from the saved language setting, on Start and again each
 * time the object is enabled.
 */
using UnityEngine;

public class CMultiLang_Button : MonoBehaviour {
    public CUI_Button btn;
    public LangBtn[] langBtn;
    void Start () {
        ResetLanguage();
    }
    
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so btn defaults to a
    /// CUI_Button on the same object.
    /// </summary>
    void Reset(){
        btn = GetComponent<CUI_Button>();
    }
    
    void OnEnable() {
        ResetLanguage ();
    }
    
    public void ResetLanguage(){
        ELanguage eLang = CGlobalMgr.SaveMgr.saveData.Setting.Language;
        // A language of none falls back to en; the first matching entry wins, and with no match
        // the button keeps its sprites.
        if(eLang == ELanguage.none){
            eLang = ELanguage.en;
        }
        foreach(LangBtn l in langBtn){
            if(l.lang == eLang){
                btn.setSprite(l.spUp,l.spDown);
                break;
            }
        }
    }

    [System.Serializable]
    public class LangBtn{
        [SerializeField]
        public ELanguage lang;
        [SerializeField]
        public Sprite spUp;
        [SerializeField]
        public Sprite spDown;
    }

}
