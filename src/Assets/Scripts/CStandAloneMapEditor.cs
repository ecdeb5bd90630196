/*
 * Turns the MapPlayer scene into a live preview tool for map files edited by hand. On Start it
 * zeroes the saved calibration and loads Map_Setting.xml plus three note text files from the
 * folder above Application.dataPath into CGlobalMgr's map asset. It then forces auto-play
 * settings, loads the MapPlayer scene and plays from the start. Update and an IMGUI window let the
 * user reload the files, jump to a typed bar, pause, change drop speed or restart the scene, and
 * the song restarts when it is within half a second of its end. Load errors are gathered into one
 * string that is shown for five seconds.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class CStandAloneMapEditor : MonoBehaviour
{
    [System.Serializable]
    [XmlRoot("MapSetting")]
    public class MapSetting
    {
        public float BPM;
        public float TimeOffset;

        public EMapPlayRegionType Left;
        public EMapPlayRegionType Right;
    }

    private float lastBarInput;
    private bool displayHelpWindow;

    /// <summary>
    /// Only the starting position and minimum size; GUILayout.Window returns a rect sized to fit
    /// its contents, which is stored back here each OnGUI.
    /// </summary>
    private Rect windowRect = new Rect(20, 20, 120, 50);
    private Rect helpWindowRect = new Rect(200, 20, 500, 50);
    private string barNum = "0";

    private bool displayWindow = true;
    private bool displayShowWindowButton = true;
    
    private Vector3 mousePos;
    /// <summary>
    /// Seconds since the mouse last moved while the window is hidden; Update hides the Show Window
    /// button once this passes 2.
    /// </summary>
    private float displayShowWindowButtonTimer;


    void Awake()
    {
        // Keeps this editor alive across the Application.LoadLevel("MapPlayer") calls in Start,
        // Backspace and Restart.
        DontDestroyOnLoad(gameObject);
    }

    private string _error = string.Empty;
    /// <summary>
    /// Starts at 5 so no message shows until the error setter resets it to 0.
    /// </summary>
    private float errorTimer = 5f;

    /// <summary>
    /// Held here so setMode can reapply it after each scene reload, stepped by 0.1 in the window.
    /// </summary>
    private float dropSpeed = 1f;
    /// <summary>
    /// Puts all three regions on auto-play with Narrow 100 and Bleed off; it is called before every
    /// LoadLevel of MapPlayer.
    /// </summary>
    void setMode()
    {
        CGlobalMgr.MapPlayer.get().m_mode.LAuto = true;
        CGlobalMgr.MapPlayer.get().m_mode.RAuto = true;
        CGlobalMgr.MapPlayer.get().m_mode.PAuto = true;
        CGlobalMgr.MapPlayer.get().m_mode.Narrow = 100;
        CGlobalMgr.MapPlayer.get().m_mode.Bleed = false;
        CGlobalMgr.MapPlayer.get().m_mode.speed = dropSpeed;
    }

    // Use this for initialization
	void Start () {
        // Calibration is forced to 0 and saved before the scene loads.
        CGlobalMgr.SaveMgr.saveData.Setting.Calibration = 0f;
        CGlobalMgr.SaveMgr.Save();

        reloadTxt();

        setMode();
        Application.LoadLevel("MapPlayer");

        // play is only called when a CMapPlayer singleton already exists at this point.
        if (CSingleton<CMapPlayer>.Instance != null)
        {
            CSingleton<CMapPlayer>.Instance.play(0.01f);
        }
	}
	
    

	// Update is called once per frame
	void Update () {

        if (!displayWindow)
        {
            // While the window is hidden, any mouse movement brings back the Show Window button
            // and restarts the 2 second timer, so the button stays up until the mouse has been
            // still for over 2 seconds.
            if (Input.mousePosition != mousePos)
            {
                displayShowWindowButton = true;
                displayShowWindowButtonTimer = 0;
            }
            displayShowWindowButtonTimer += Time.deltaTime;
            if (displayShowWindowButtonTimer > 2.0f)
            {
                displayShowWindowButton = false;
            }
            mousePos = Input.mousePosition;
        }

        if (CSingleton<CMapPlayer>.Instance != null)
        {
            AudioSource song = CSingleton<CMapPlayer>.Instance.GetComponent<AudioSource>();

            // Within the last 0.5 s of the clip, playback jumps back to bar 0.01, so the song
            // loops.
            if (song.time >= song.clip.length - 0.5f)
            {
                CSingleton<CMapPlayer>.Instance.play(0.01f);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                reloadTxt();
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                go();
            }

            // Space only flips the player's m_isPlaying flag and does not seek.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                CSingleton<CMapPlayer>.Instance.m_isPlaying = !CSingleton<CMapPlayer>.Instance.m_isPlaying;
            }
        }

        // Unlike R, G and Space, Backspace works even when no CMapPlayer exists.
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            setMode();
            Application.LoadLevel("MapPlayer");
        }

        // Counts up from 0 after an error is set and stops at 5, which is when OnGUI stops showing
        // the message.
        if (errorTimer < 5f)
        {
            errorTimer += Time.deltaTime;
        }
	}


    string error
    {
        get { return _error; }
        // Assignment replaces the text with value plus a newline, so error += x appends x and a
        // newline; two missing files give "Map_Piano.txt not exist!\nMap_Left.txt not exist!\n".
        set
        {
            _error = value + "\n";
            errorTimer = 0;
        }
    }

    void OnGUI()
    {
        GUI.skin.label.fontSize = 16;
        GUI.skin.button.fontSize = 16;
        GUI.skin.textField.fontSize = 16;
        GUI.skin.window.fontSize = 16;


        if (errorTimer < 5f)
        {
            GUILayout.Label(error, GUILayout.Width(Screen.width));
        }
        if (displayWindow)
        {
            windowRect = GUILayout.Window(0, windowRect, window, "Editor Utility", new GUILayoutOption[0]);
            // Left and top overflow are fixed through xMin and yMin, which keep the far edge in
            // place, while right and bottom overflow move the whole rect through x and y so its
            // size is kept.
            if (windowRect.xMin < 0)
                windowRect.xMin = 0;
            if (windowRect.xMax > Screen.width)
                windowRect.x = Screen.width - windowRect.width;
            if (windowRect.yMin < 0)
                windowRect.yMin = 0;
            if (windowRect.yMax > Screen.height)
                windowRect.y = Screen.height - windowRect.height;
        }
        else if (displayShowWindowButton)
        {
            if (GUILayout.Button("Show Window", new GUILayoutOption[] { GUILayout.Width(150) }))
            {
                displayWindow = true;
                GUI.FocusWindow(0);
            }
        }

        if (displayHelpWindow)
        {
            helpWindowRect = GUILayout.Window(1, helpWindowRect, helpWindow, "Editor Help", new GUILayoutOption[0]);
            if (helpWindowRect.xMin < 0)
                helpWindowRect.xMin = 0;
            if (helpWindowRect.xMax > Screen.width)
                helpWindowRect.x = Screen.width - helpWindowRect.width;
            if (helpWindowRect.yMin < 0)
                helpWindowRect.yMin = 0;
            if (helpWindowRect.yMax > Screen.height)
                helpWindowRect.y = Screen.height - helpWindowRect.height;
        }

    }

    /// <summary>
    /// Draws the main window; the ? and - buttons use fixed rects in the title bar at size 12, then
    /// the shared skin is set back to 16 for the layout buttons.
    /// </summary>
    void window(int windowID)
    {
        GUI.skin.button.fontSize = 12;
        if (GUI.Button(new Rect(2, 2, 22, 16), "?"))
        {
            displayHelpWindow = true;
            GUI.FocusWindow(1);
        }
        // Placed from the current window width so it stays at the right edge as the window
        // resizes.
        if (GUI.Button(new Rect(windowRect.width - 24, 2, 22, 16), "-"))
        {
            displayWindow = false;
            displayShowWindowButtonTimer = 0;
        }
        GUI.skin.button.fontSize = 16;

        if (GUILayout.Button("Restart"))
        {
            setMode();
            Application.LoadLevel("MapPlayer");
            // Stops drawing the window for this event once the scene reload has been requested.
            return;
        }

        if (GUILayout.Button("Reload TxT"))
        {
            reloadTxt();
        }

        GUILayout.BeginHorizontal();
        barNum = GUILayout.TextField(barNum, GUILayout.Width(80));
        // Pressing Return while the window has an event does the same as the Go button.
        if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return)
        {
            go();
        }

        if (GUILayout.Button("Go"))
        {
            go();
        }
        GUILayout.EndHorizontal();

        GUILayout.Label("Speed: ");
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("-"))
        {
            dropSpeed -= 0.1f;
            // Applied to the mode at once and also kept in dropSpeed for the next setMode, shown
            // with one decimal.
            CGlobalMgr.MapPlayer.get().m_mode.speed = dropSpeed;
        }
        GUILayout.Label(string.Format("{0:0.0}", dropSpeed));
        if (GUILayout.Button("+"))
        {
            dropSpeed += 0.1f;
            CGlobalMgr.MapPlayer.get().m_mode.speed = dropSpeed;
        }
        GUILayout.EndHorizontal();

        GUI.DragWindow();
    }


    void helpWindow(int windowID)
    {
        GUI.skin.button.fontSize = 12;
        if (GUI.Button(new Rect(2, 2, 22, 16), "X"))
        {
            displayHelpWindow = false;
            GUI.FocusWindow(0);
        }
        GUI.skin.button.fontSize = 16;

        GUILayout.Space(5);

        GUILayout.Label("Editor");
        GUILayout.BeginHorizontal();
        GUILayout.Label("<Restart>\n<Reload Txt>\n<Text Field>\n<Go>", GUILayout.Width(120));
        // These shortcut texts describe the keys handled in Update.
        GUILayout.Label(": Reload MapPlayer, Shortcut: Backspace\n: Reload txt file, Shortcut: R\n: Input Bar number, Press <Go> or <Enter> to play\n: Go to the Bar input in the text field, Shortcut: G");
        GUILayout.EndHorizontal();

        GUILayout.Space(8);

        GUILayout.Label("Text files");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Map_Setting.xml\nMap_Piano.txt\nMap_Left.txt\nMap_Right.txt", GUILayout.Width(120));
        GUILayout.Label(": Map Setting\n: Piano Region\n: Left Region\n: Right Region");
        GUILayout.EndHorizontal();
        GUI.DragWindow();
    }


    /// <summary>
    /// Loads the setting and note files in separate try blocks, so a failure in one stage is
    /// recorded and the later stages still run. A missing text file leaves its string empty, and
    /// that empty string is still passed to CMapTxtReader.Read. _error is cleared directly, not
    /// through the setter, so the display timer is not reset here. It returns true in every case.
    /// </summary>
    private bool reloadTxt()
    {
        _error = string.Empty;

        // The files sit one folder above Application.dataPath.
        string path = Application.dataPath + "/..";
        try
        {
            //Setting file

            string strMapSetting = string.Empty;
            using (StreamReader sr = new StreamReader(path + "/Map_Setting.xml"))
            {
                strMapSetting = sr.ReadToEnd();
            }

            MapSetting setting = null;
            XmlSerializer serializer = new XmlSerializer(typeof(MapSetting));
            using (StringReader textReader = new StringReader(strMapSetting))
            {
                setting = (MapSetting)serializer.Deserialize(textReader);
            }

            // BPM is divided by 4 to give bars per minute; for example, 120 BPM becomes 30.
            CGlobalMgr.MapPlayer.get().m_asset.m_barPerMin = setting.BPM / 4f;
            CGlobalMgr.MapPlayer.get().m_asset.m_timeOffset = setting.TimeOffset;

            CGlobalMgr.MapPlayer.get().m_asset.m_leftRegion = setting.Left;
            CGlobalMgr.MapPlayer.get().m_asset.m_rightRegion = setting.Right;
        }
        catch (System.Exception ex)
        {
            error += ex.ToString();
        }



        //Load txt

        string pianoText = string.Empty;
        string leftText = string.Empty;
        string rightText = string.Empty;

        try
        {
            if (File.Exists(path + "/Map_Piano.txt"))
            {
                using (StreamReader sr = new StreamReader(path + "/Map_Piano.txt"))
                {
                    pianoText = sr.ReadToEnd();
                }
            }
            else
            {
                error += "Map_Piano.txt not exist!";
            }

            if (File.Exists(path + "/Map_Left.txt"))
            {
                using (StreamReader sr = new StreamReader(path + "/Map_Left.txt"))
                {
                    leftText = sr.ReadToEnd();
                }
            }
            else
            {
                error += "Map_Left.txt not exist!";
            }

            if (File.Exists(path + "/Map_Right.txt"))
            {
                using (StreamReader sr = new StreamReader(path + "/Map_Right.txt"))
                {
                    rightText = sr.ReadToEnd();
                }
            }
            else
            {
                error += "Map_Right.txt not exist!";
            }
        }
        catch (System.Exception ex)
        {
            error += ex.ToString();
        }



        //Piano Info

        try
        {
            CGlobalMgr.MapPlayer.get().m_asset.m_notes.m_notes = CMapTxtReader.Read(pianoText);
        }
        catch (System.Exception ex)
        {
            error += ex.ToString();
        }

        try
        {
            CGlobalMgr.MapPlayer.get().m_asset.m_notesLeft.m_notes = CMapTxtReader.Read(leftText);
        }
        catch (System.Exception ex)
        {
            error += ex.ToString();
        }

        try
        {
            CGlobalMgr.MapPlayer.get().m_asset.m_notesRight.m_notes = CMapTxtReader.Read(rightText);
        }
        catch (System.Exception ex)
        {
            error += ex.ToString();
        }

        // Hands the updated asset to the running player, if there is one.
        if (CSingleton<CMapPlayer>.Instance != null)
        {
            CSingleton<CMapPlayer>.Instance.m_mapAsset = CGlobalMgr.MapPlayer.get().m_asset;
        }

        return true;
    }


    /// <summary>
    /// Reloads every file before seeking, so Go and G also pick up edits. Text that does not parse
    /// as a number plays nothing, and a value of 0 or less is raised to 0.01; for example, "-3"
    /// becomes bar 0.01.
    /// </summary>
    void go()
    {
        reloadTxt();
        float bar;

        if (float.TryParse(barNum, out bar))
        {
            if (bar <= 0)
            {
                bar = 0.01f;
            }
            lastBarInput = bar;

            CSingleton<CMapPlayer>.Instance.play(bar);
        }
    }
}
