/*
 * Resume button that dims while pressed and resumes play only when released over itself after a
 * press that began there, while play is paused. ResetPause, sent by the menu, re-enables the
 * collider and restores full opacity.
 */
using UnityEngine;

public class CMP_PauseResume : MonoBehaviour
{

    public SpriteRenderer spriteRender;
    public CMP_PauseMenu m_pauseMenu;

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
        StartDetect();
        spriteRender.color = new Color(1f, 1f, 1f, 1f);
    }
    private bool down = false;
    private bool exited = true;

    void OnMouseDown()
    {
        exited = false;
        down = true;
        spriteRender.color = new Color(1f, 1f, 1f, 0.8f);
        
    }

    void OnMouseUp()
    {
        if (down)
        {
            spriteRender.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    void OnMouseExit()
    {
        if (down)
        {
            exited = true;
            spriteRender.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    void OnMouseUpAsButton()
    {
        // Requires a press started here without leaving the button, and ignores releases while
        // already playing.
        if (down && !exited && !CMapPlayer.Instance.m_isPlaying)
        {
            // A garbage collection is forced before gameplay restarts.
            System.GC.Collect();

            down = false;
            exited = true;

            // The collider is disabled and playing set before hiding, so further taps during the
            // fade do nothing.
            GetComponent<Collider2D>().enabled = false;
            CMapPlayer.Instance.m_isPlaying = true;
            m_pauseMenu.StopDetecting();
            m_pauseMenu.setVisible(false);
        }
    }
}
