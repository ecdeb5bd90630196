/*
 * Handles the start button. After setup finishes, it switches the scene to TITLE and starts the
 * downloader.
 */
using UnityEngine;

public class CStartScene_startBTN : MonoBehaviour {

    public CUI_Button  btn;
    public CStartUp_Downloader downloader;

    bool loading;

    // Use this for initialization
    void Start()
    {
        loading = false;
        btn.onPressedEvent += () =>
            {               
                // The loading flag ensures the download starts only once, even after repeated
                // presses.
                if (!loading && CSingleton<CStartScene_Mgr>.Instance.setUpEnd)
                {
                    CSingleton<CStartScene_Mgr>.Instance.SceneState = EStartSceneState.TITLE;
                    loading = true;
                    downloader.StartDownload(false, true);
                }
            };
    }
}
