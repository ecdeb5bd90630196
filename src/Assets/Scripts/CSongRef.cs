/*
 * A scriptable asset that maps song IDs to their cover, song-name and author-name sprites. One
 * shared instance is cached in a static field. It is filled either on first read of songRef, or by
 * running LoadAsync as a coroutine, both from the "_songRef" package. Clear empties the cache so
 * the next read loads it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CSongRef : CScriptableObject {
    [SerializeField]
    public List<SongRef> m_Refs = new List<SongRef>();

    [System.Serializable]
    public class SongRef {
        public string m_songID = string.Empty;
        public Sprite m_cover;
        [SerializeField]
        public Sprite m_songNameSprite;
        [SerializeField]
        public Sprite m_authorNameSprite;
    }

    private static CSongRef g_ref;
    public static CSongRef songRef {
        get {
            // The cache is reloaded on any read while the field is null.
            if (g_ref == null) {
                g_ref = CLoadPkgMgr.get<CSongRef>("_songRef");
            }
            return g_ref;
        }
    }

    public static void Clear() {
        g_ref = null;
    }

    public static IEnumerator LoadAsync()
    {
        var songrefLC = new CLoadPkgMgr.CLoadPkgAsynOp<CSongRef>();
        // The coroutine runs on the CGlobalMgr instance, and the field is set only after it
        // finishes.
        yield return CGlobalMgr.get().StartCoroutine(songrefLC.getAsyn("_songRef"));
        g_ref = songrefLC.obj;
    }
    
    public SongRef this[string name] {
        get {
            // A linear search that returns the first entry with a matching ID, or null when none
            // matches.
            foreach (var sr in m_Refs) {
                if (sr.m_songID == name) {
                    return sr;
                }
            }
            return null;
        }
    }
    
    public override List<Object> getSubObject() {
        return null;
    }
}
