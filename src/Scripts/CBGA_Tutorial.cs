/*
 * Runs a tutorial background scene. Awake hides the song info and system background. It hooks the
 * animation's end so the scene leaves once the map player is past bar 33. It also wires a resume
 * button that restarts playback after the app was paused.
 */
using UnityEngine;
using System.Collections;

public class CBGA_Tutorial : MonoBehaviour
{

    public CMP_BGAnim anim;
    public CUI_Button resume;
    bool exited;
    GameObject systemRegion;

    void Awake()
    {
        if (GameObject.Find("SongInfo") != null)
            GameObject.Find("SongInfo").SetActive(false);

        // Region_System is cached once so Update can keep hiding it each frame until the exit has
        // run.
        systemRegion = GameObject.Find("Region_System");

        if(GameObject.Find("SysBg") != null)
            GameObject.Find("SysBg").SetActive(false);

        exited = false;

        anim.onEnded += () => {
            // The exited flag stops a later onEnded from loading a second time. Once set, it also
            // stops Update from hiding the system region.
            if(!exited && CSingleton<CMapPlayer>.Instance.barTime > 33)
            {
                exited = true;
                CGlobalMgr.StartUp.load(GameObject.Find("MapPlayer"), null, null);
                Destroy(CSingleton<CMapPlayer>.Instance);
            }
        };

        resume.onPressedEvent += () => { 
            if (!CSingleton<CMapPlayer>.Instance.isEnded && !CSingleton<CMapPlayer>.Instance.m_isPlaying) {
                CSingleton<CMapPlayer>.Instance.m_isPlaying = true;
                resume.gameObject.SetActive(false);
                // Puts the button back to its up sprite, so it looks unpressed the next time it is
                // shown.
                resume.sp.sprite = resume.btn_up;
            }
        };

        resume.gameObject.SetActive(false);
    }

    void Update()
    {
        if(!exited)        systemRegion.SetActive(false);
    }

    IEnumerator OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // On pause, runInBackground is held true for half a second, then switched off. On
            // resume, it is simply set false.
            Application.runInBackground = true;
            if (!CSingleton<CMapPlayer>.Instance.isEnded && CSingleton<CMapPlayer>.Instance.m_isPlaying) {
                CSingleton<CMapPlayer>.Instance.m_isPlaying = false;
                resume.gameObject.SetActive(true);
            }
			yield return new WaitForSeconds(.5f);
			Application.runInBackground = false;

        }
        else
        {
            Application.runInBackground = false;
        }
    }
}
