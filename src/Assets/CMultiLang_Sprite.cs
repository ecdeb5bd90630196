/*
 * Sets the SpriteRenderer's sprite from the saved language setting, on Start and again each time
 * the object is enabled.
 */
using UnityEngine;

public class CMultiLang_Sprite : MonoBehaviour {
    public SpriteRenderer sp;
    public LangSprite[] langSp;
    void Start () {
        ResetLanguage();
    }
    
    /// <summary>
    /// Editor-only default: picks up a SpriteRenderer on the same object.
    /// </summary>
    void Reset(){
        sp = GetComponent<SpriteRenderer>();
    }
    
    void OnEnable() {
        ResetLanguage ();
    }
    
    public void ResetLanguage(){
        ELanguage eLang = CGlobalMgr.SaveMgr.saveData.Setting.Language;
        // A language of none falls back to en; with no matching entry the sprite stays unchanged.
        if(eLang == ELanguage.none){
            eLang = ELanguage.en;
        }
        foreach(LangSprite l in langSp){
            if(l.lang == eLang){
                sp.sprite = l.sp;
                break;
            }
        }
    }

    [System.Serializable]
    public class LangSprite{
        [SerializeField]
        public ELanguage lang;
        [SerializeField]
        public Sprite sp;
    }

}
