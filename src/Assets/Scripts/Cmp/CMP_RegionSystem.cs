/*
 * Each frame checks new touches against a world-space box and pauses play when one lands inside
 * while running; backgrounding the app also pauses. It keeps the pause button visible only while
 * play runs.
 */
using UnityEngine;

public class CMP_RegionSystem : CSingleton<CMP_RegionSystem>
{

    [SerializeField]
    private Bounds _hitRegion;
    public CMP_PauseMenu m_pauseMenu;

    public SpriteRenderer m_PauseBtn;
    void Update()
    {

        Touch[] touches = CInput.getTouches();

        foreach (Touch touch in touches)
        {
            // Only touches in the Began phase count, so a held finger cannot trigger twice.
            if (touch.phase != TouchPhase.Began) continue;

            Vector3 touchPosWorld = CMP_Camera.g_camera.ScreenToWorldPoint(touch.position);
            // Bounds.Contains also tests z, so depth is flattened to 0; the box must span z = 0.
            touchPosWorld.z = 0;
            if (_hitRegion.Contains(touchPosWorld))
            {
                if (!CMapPlayer.Instance.isEnded && CMapPlayer.Instance.m_isPlaying)
                {
                    CMapPlayer.Instance.m_isPlaying = false;
                    m_pauseMenu.setVisible(true);
                }
                // A hit returns early, so the pause button sync waits until the next frame.
                return;
            }
        }

        // SetActive is called only when the state differs.
        if (CMapPlayer.Instance.m_isPlaying != m_PauseBtn.gameObject.activeSelf)
        {
            m_PauseBtn.gameObject.SetActive(CMapPlayer.Instance.m_isPlaying);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (!CMapPlayer.Instance.isEnded && CMapPlayer.Instance.m_isPlaying)
            {
                CMapPlayer.Instance.m_isPlaying = false;
                m_pauseMenu.setVisible(true);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(_hitRegion.center, _hitRegion.size);
        // The icon is drawn 600 units above the object so it stays clear of the box.
        Gizmos.DrawIcon(transform.position + new Vector3(0, 600, 0), "_gizmos_sys.png", false);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 0.2f);
        Gizmos.DrawCube(_hitRegion.center, _hitRegion.size);
    }
}
