/*
 * Serializable shapes for localized text: key/value string pairs are grouped into one pack per
 * language, and packs are listed in a table. The asset exposes no sub-objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMultiLang_string : CScriptableObject {
    [System.Serializable]
    public class StringField{
        [SerializeField]
        public string key;
        [SerializeField]
        public string value;
    }

    [System.Serializable]
    public class LanguagePack{
        [SerializeField]
        public ELanguage language;
        [SerializeField]
        public List<StringField> list = new List<StringField>();
    }

    public class StringTable{
        
        public List<LanguagePack> table = new List<LanguagePack>();
    }

    public override List<Object> getSubObject(){
        return null;
    }
}
