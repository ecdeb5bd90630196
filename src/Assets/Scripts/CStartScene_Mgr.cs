/*
 * Singleton for the start scene. It tracks the scene state and plays animator transitions between
 * title, setting and credit. Once setup has finished, it shows a quit prompt on Escape. It also
 * starts audio and, where applicable, advertising at Start.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class CStartScene_Mgr : CSingleton<CStartScene_Mgr> {
	[SerializeField]
	private Animator m_anim;
    [SerializeField]
    CUI_Button backToTitleConfirmButton;

    public bool setUpEnd;


    EStartSceneState _state;
    CUI_MessageBox quitMessageBox;
    public EStartSceneState SceneState
    {
        get
        {
            return _state;
        }
        set
        {
            // Assigning the current state again is ignored, so animator flags are not
            // re-triggered.
            if (_state != value)
            {
                setState(value);
            }
        }
    }



    // Use this for initialization

    void Awake()
    {
        setUpEnd = false;

        backToTitleConfirmButton.onPressedEvent += () =>
            {
                SceneState = EStartSceneState.TITLE;
            };
        // setUpEnd turns true when the loading scene reports it has finished, or at once if no
        // loading scene instance exists. Input is ignored until then.
        if (CLoadScene.g_instance != null)
        {
            CLoadScene.g_instance.loadEnd(() =>
                {
                    setUpEnd = true;
                });
        }
        else
        {
            setUpEnd = true;
        }


    }

    void Start()
    {
		GetComponent<AudioSource> ().Play ();
        initializeAdvertisement();
    }

    // Update is called once per frame
    void Update()
	{
		// While a dialog is open, the null check on quitMessageBox stops further Escape presses
		// from stacking more dialogs. The reference is cleared on NO so that Escape works again.
		if (quitMessageBox == null && setUpEnd && Input.GetKeyDown(KeyCode.Escape))
		{

            quitMessageBox = CUILayer.MessageBox(CMultiLangMgr.getString("_mess_exit_confrim"), CUI_MessageBox.MB_Type.YES_NO, (mb, yes) =>
                {
                    mb.Dismiss();
                    if (yes == CUI_MessageBox.MB_ActionType.YES)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        quitMessageBox = null;
                    }
                });
		}
	}

	/// <summary>
	/// Only the title↔setting and title↔credit pairs change animator bools. Any other change, such
	/// as setting to credit, just records the new state.
	/// </summary>
	void setState(EStartSceneState stateTo)
	{
		if (_state == EStartSceneState.TITLE && stateTo == EStartSceneState.SETTING)
		{
			m_anim.SetBool("Title2Setting",true);
			Debug.Log("from title to setting");
		}
		if (_state == EStartSceneState.SETTING && stateTo == EStartSceneState.TITLE)
		{
			m_anim.SetBool("Title2Setting",false);
			Debug.Log("from setting to title");

		}

		if (_state == EStartSceneState.TITLE && stateTo == EStartSceneState.CREDIT)
		{
			m_anim.SetBool("Title2Credit",true);
			Debug.Log("from title to credit");
		}
		if (_state == EStartSceneState.CREDIT && stateTo == EStartSceneState.TITLE)
		{
			m_anim.SetBool("Title2Credit",false);
			Debug.Log("from credit to title");
		}

		_state = stateTo;
	}
    static void initializeAdvertisement()
    {
        // Advertising is initialized only when the game is not the full version and the platform
        // supports ads.
        if (!CPlayerInfo.isFullVersion() && Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_ADS_GAME_ID");
        }
    }
}
