/*
 * Pause menu shown and hidden with fade clips, with menu and retry handlers wired in Start.
 * setVisible ignores repeated requests, broadcasts ResetPause to children on show, and deactivates
 * the object one second after starting the fade-out. StopDetecting broadcasts StopDetect so child
 * buttons turn off their colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMP_PauseMenu : MonoBehaviour
{
    public CMP_RegionSystem m_sysReg;
    public Animation m_anim;

    public AnimationClip m_fadeIn, m_fadeOut;

    bool visible = false;

    public CUI_Button menu_btn;
    public CUI_Button retry_btn;
    public GameObject noretryBtn;

    public CMP_PauseResume resume_btn;

    public void Start()
    {
        // Both handlers disable all three controls first so a second press cannot start another
        // load.
        menu_btn.onPressedEvent += (CUI_Button.OnPressed)delegate
        {
            menu_btn.setEnable(false);
            retry_btn.setEnable(false);
            resume_btn.enabled = false;

            // The menu button returns to the free play page type currently stored.
            CGlobalMgr.FreePlay.load(CMapPlayer.InstanceGameObject,
                CGlobalMgr.FreePlay.get().pageType, null,
                true, CMapPlayer.Instance.m_cover);
        };

        retry_btn.onPressedEvent += (CUI_Button.OnPressed)delegate
        {
            menu_btn.setEnable(false);
            retry_btn.setEnable(false);
            resume_btn.enabled = false;

            CGlobalMgr.MapPlayer.load(
                        CMapPlayer.Instance.m_mapAsset.m_mapID,
                        CMapPlayer.InstanceGameObject, null,
                        CMapPlayer.Instance.m_cover,
                        null
                            );
        };
        // When the mode forbids retries, the retry button is replaced by a separate placeholder
        // object.
        if (CMapPlayer.Instance.m_mode.canRetry)
        {
            retry_btn.gameObject.SetActive(true);
            noretryBtn.SetActive(false);
        }
        else
        {
            retry_btn.gameObject.SetActive(false);
            noretryBtn.SetActive(true);
        }
    }

    public void setVisible(bool vis)
    {
        if (visible == vis) {
            return;
        }

        if (vis)
        {
            gameObject.SetActive(true);
            m_anim.clip = m_fadeIn;
            m_anim.Rewind();
            m_anim.Play();
            // BroadcastMessage reaches this object and its children; buttons with ResetPause
            // re-enable their colliders and reset their look.
            BroadcastMessage("ResetPause");
        }
        else
        {
            m_anim.clip = m_fadeOut;
            m_anim.Rewind();
            m_anim.Play();
            // The object stays active for one second so the fade-out clip can be seen before it is
            // hidden.
            StartCoroutine(exitCoroutine());

        }

        visible = vis;
    }

    public void StopDetecting()
    {
        BroadcastMessage("StopDetect");
    }

    IEnumerator exitCoroutine()
    {
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }
}
