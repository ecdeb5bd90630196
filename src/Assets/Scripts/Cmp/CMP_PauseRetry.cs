/*
 * Retry button that swaps between up and down objects on press, release and exit, and reloads the
 * current map when released over itself. ResetPause clears the press flags and shows the up state.
 */
using UnityEngine;

public class CMP_PauseRetry : MonoBehaviour
{

    public SpriteRenderer spriteRender;
    public CMP_PauseMenu m_pauseMenu;

    public GameObject m_Down;
    public GameObject m_Up;

    public void StartDetect()
    {
        GetComponent<Collider2D>().enabled = true;
    }

    public void StopDetect()
    {
        GetComponent<Collider2D>().enabled = false;
    }

    void ResetPause()
    {
        // Re-enables the collider after StopDetect turned it off.
        StartDetect();

        down = false;
        exited = false;


        m_Down.SetActive(false);
        m_Up.SetActive(true);

    }
    private bool down = false;
    private bool exited = false;

    void OnMouseDown()
    {
        exited = false;
        down = true;

        m_Down.SetActive(true);
        m_Up.SetActive(false);

        
    }

    /// <summary>
    /// Release always restores the up state, even if the press did not start here.
    /// </summary>
    void OnMouseUp()
    {
        m_Down.SetActive(false);
        m_Up.SetActive(true);
    }

    void OnMouseExit()
    {
        exited = true;

        m_Down.SetActive(false);
        m_Up.SetActive(true);

    }

    void OnMouseUpAsButton()
    {
        // Reloads only after a press that began here without leaving, and only while
        // CLoadScene.g_instance is null.
        if (down && !exited && CLoadScene.g_instance == null)
        {
            // Collider and sibling detection are stopped first so the reload is requested once.
            GetComponent<Collider2D>().enabled = false;
            m_pauseMenu.StopDetecting();


            // The cover comes from the song list entry for this map ID, not from
            // CMapPlayer.Instance.m_cover as in the menu's retry handler.
            CGlobalMgr.MapPlayer.load(
                        CMapPlayer.Instance.m_mapAsset.m_mapID,
                        CMapPlayer.InstanceGameObject, null,
                        CSongList.songList.getByMapID(CMapPlayer.Instance.m_mapAsset.m_mapID).Asset.m_cover,
                        null
                            );
        }
    }
}
