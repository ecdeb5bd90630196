/*
 * Builds the game-over panel for the map loaded in the CMapPlayer singleton. It shows that map's
 * song-name sprite, hooks the retry button to reload the same map and the menu button to return to
 * free play, and shows either the retry button or the noretry object depending on the mode's
 * canRetry. Each call to setup adds another pair of press handlers.
 */
using UnityEngine;

public class CMP_GameOverScreen : MonoBehaviour {

    public AudioClip dieSound;
    
    public SpriteRenderer nameSprite;
    
    public CUI_Button retry;
    public GameObject noretry;
    public CUI_Button menu;
    
    public void setup() {
        CSongList.SongData sd = CSongList.songList.getByMapID(CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID);
        if (sd != null && sd.Asset != null && sd.Asset.m_songNameSprite != null) {
            nameSprite.sprite = sd.Asset.m_songNameSprite;
            // Shifts the sprite right by half its rect width, so a 200-wide rect gives x = 100.
            nameSprite.transform.localPosition = new Vector3(nameSprite.sprite.rect.width / 2, 0, 0);
        }
        retry.onPressedEvent += () => {
            // Both buttons are disabled before loading so a second press cannot start another
            // load.
            retry.setEnable(false);
            menu.setEnable(false);
            CGlobalMgr.MapPlayer.load(CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID, CSingleton<CMapPlayer>.InstanceGameObject, null, CSingleton<CMapPlayer>.Instance.m_cover);
            return;
        };
        menu.onPressedEvent += () => {
            retry.setEnable(false);
            menu.setEnable(false);
            CGlobalMgr.FreePlay.load(CSingleton<CMapPlayer>.InstanceGameObject, CGlobalMgr.FreePlay.get().pageType, null, true, CSingleton<CMapPlayer>.Instance.m_cover);
            return;
        };
        // Exactly one of retry and noretry is active after setup.
        if (CSingleton<CMapPlayer>.Instance.m_mode.canRetry) {
            retry.gameObject.SetActive(true);
            noretry.SetActive(false);
        } else {
            retry.gameObject.SetActive(false);
            noretry.SetActive(true);
        }
    }

    void Start () {
    }

    void Update () {    
    }

    void FXSound()
    {
        // Plays dieSound through CSFX_Mgr with 1 as its second argument.
        CSFX_Mgr.Play(dieSound, 1);
    }
}
