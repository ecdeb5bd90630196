/*
 * Drives one row of the free-play song list. SetUp fills the extra-info label and the status icon
 * from the scene manager's sort type and current level. setTo places the row at once and stores
 * start and end values for the outer transition. fadeInnerTo starts a separate inner transition of
 * the text's local position and tint. Each frame, Update steps whichever timer is still below its
 * duration, and the inner tint always multiplies the outer color.
 */
using UnityEngine;

public class CFP_SongListSelector : MonoBehaviour {
    public TextMesh m_text;
    [SerializeField]
    private SpriteRenderer m_icon;
    public TextMesh m_extraInfo;
    public Sprite m_newSprite;
    public Sprite m_OmegaSprite;
    /// <summary>
    /// Start and end values for the outer transition, which moves this object's transform and
    /// changes the text's character size.
    /// </summary>
    Vector3 pos0, pos1;
    float fontSize0, fontSize1;
    /// <summary>
    /// Inner positions move m_text's own transform, not this object's, so both transitions can run
    /// at once without clashing.
    /// </summary>
    Vector3 pos0Inner, pos1Inner;
    /// <summary>
    /// A timer equal to its fade time means that transition has finished; Update only steps a timer
    /// while it is below its duration.
    /// </summary>
    float timer = 0.2f;
    float fadeTime = 0.2f;
    Color colorFrom = Color.white;
    Color colorTo = Color.white;

    float timerInner = 0.2f;
    float fadeTimeInner = 0.2f;
    Color colorFromInner = Color.white;
    Color colorToInner = Color.white;
    /// <summary>
    /// Current inner tint. It is multiplied into every write of m_text.color, so the outer color
    /// and the inner fade combine.
    /// </summary>
    Color colorInnerCurrent = Color.white;

    void Awake()
    {
        // Takes the text's initial color as the inner tint, so later color writes are scaled by
        // that color rather than by white.
        colorInnerCurrent = m_text.color;
        timer = 0.2f;
        fadeTime = 0.2f;
        timerInner = 0.2f;
        fadeTimeInner = 0.2f;
        colorFrom = Color.white;
        colorTo = Color.white;
        colorFromInner = Color.white;
        colorToInner = Color.white;
    }

    /// <summary>
    /// Reads 0.2 while the outer transition is idle, since every reset sets timer and fadeTime to
    /// the same value.
    /// </summary>
    public float m_timer
    {
        get
        {
            return timer;
        }
    }

    public float m_timerInner
    {
        get
        {
            return timerInner;
        }
    }

    // Update is called once per frame
    void Update () {
        if(timerInner < fadeTimeInner)
        {
            timerInner += Time.deltaTime;
            // The clamp stops the timer from overshooting, so the last frame lands exactly on the
            // target. With fadeTimeInner 0.5, a timer at 0.49 plus a 0.02 step gives 0.5 and i =
            // 1.
            timerInner = Mathf.Clamp(timerInner, 0, fadeTimeInner);
            float i = timerInner/ fadeTimeInner;
            m_text.transform.localPosition = Vector3.Lerp(pos0Inner, pos1Inner, i);

            colorInnerCurrent = Color.Lerp(colorFromInner, colorToInner, i);
            // Rebuilds the outer color at its current progress. This lets the inner fade show even
            // when the outer transition is idle, where Clamp01 gives 1 and the result is colorTo.
            m_text.color = Color.Lerp(colorFrom, colorTo, Mathf.Clamp01(timer/fadeTime))*colorInnerCurrent;
            // The icon keeps white RGB and only takes the inner alpha.
            m_icon.color = new Color(1, 1, 1, colorInnerCurrent.a);
        }

        // Runs after the inner block, so any outer color write in the same frame already uses the
        // updated inner tint.
        if (timer < fadeTime)
        {
            timer += Time.deltaTime;
            timer = Mathf.Clamp(timer, 0, fadeTime);
            float k = timer / fadeTime;
            transform.localPosition = Vector3.Lerp(pos0, pos1, k);
            m_text.characterSize = Mathf.Lerp(fontSize0, fontSize1, k);
            m_text.color = Color.Lerp(colorFrom, colorTo, k) * colorInnerCurrent;
        }
    }

    public void SetUp(CSongList.SongData sd)
    {
        // The global sort type decides what the extra label shows. Sort types without a case hide
        // it.
        switch (CSingleton<CFreePlaySceneMgr>.Instance.sortType)
        {
            case EFreePlaySort.BPM:
                m_extraInfo.gameObject.SetActive(true);
                m_extraInfo.text = sd.BPM.ToString();
                break;
            case EFreePlaySort.GENRE:
                m_extraInfo.gameObject.SetActive(true);
                m_extraInfo.text = CSongList.songList.Genres[sd.GenreIndex].SortingName;
                break;
            case EFreePlaySort.LEVEL:
                m_extraInfo.gameObject.SetActive(true); ;
                // A null map means the song has no chart for the current level, so the label is
                // hidden.
                CSongList.MapData mdl = sd.GetMapByLevelName(CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName);
                if (mdl == null)
                {
                    m_extraInfo.gameObject.SetActive(false);
                }
                else
                {
                    string levelName = CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName.ToString();
                    // The level ELevel.NONE is shown as "CASUAL".
                    if (CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName == ELevel.NONE)
                    {
                        levelName = "CASUAL";
                    }

                    m_extraInfo.text = levelName + "\n" + mdl.level.ToString();

                }
                break;
            case EFreePlaySort.SCORE:
                m_extraInfo.gameObject.SetActive(true); ;
                CSongList.MapData mds = sd.GetMapByLevelName(CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName);
                if (mds == null)
                {
                    m_extraInfo.gameObject.SetActive(false);
                }
                else
                {
                    // Save data is indexed by the map's id.
                    int score = CGlobalMgr.SaveMgr.saveData.Maps[mds.id].HighScore;
                    // A zero score shows "--". 1000000 has fixed text because the format "000 000"
                    // would give "1000 000". For example, 987654 gives "987 654" and 12345 gives
                    // "012 345".
                    if (score == 0)
                    {
                        m_extraInfo.text = (CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName == ELevel.NONE ? "CASUAL" : CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName.ToString()) + "\n --";
                    }
                    else if (score == 1000000)
                    {
                        m_extraInfo.text = (CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName == ELevel.NONE ? "CASUAL" : CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName.ToString()) + "\n1 000 000";
                    }
                    else
                    {
                        string levelName = CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName.ToString();
                        if (CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName == ELevel.NONE)
                        {
                            levelName = "CASUAL";
                        }
                        m_extraInfo.text = levelName + "\n" + string.Format("{0:000 000}", score);
                    }
                }
                break;
            case EFreePlaySort.MISS:
                m_extraInfo.gameObject.SetActive(true); ;
                CSongList.MapData mdm = sd.GetMapByLevelName(CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName);
                if (mdm == null)
                {
                    m_extraInfo.gameObject.SetActive(false);
                }
                else
                {
                    // When both the miss count and the high score are zero, the label is hidden,
                    // so a miss count of 0 shows only once a score exists.
                    if (CGlobalMgr.SaveMgr.saveData.Maps[mdm.id].Miss == 0 && CGlobalMgr.SaveMgr.saveData.Maps[mdm.id].HighScore == 0)
                    {
                        m_extraInfo.gameObject.SetActive(false);
                    }
                    else
                    {
                        string levelName = CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName.ToString();
                        if (CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName == ELevel.NONE)
                        {
                            levelName = "CASUAL";
                        }
                        m_extraInfo.text = levelName + "\n" + CGlobalMgr.SaveMgr.saveData.Maps[mdm.id].Miss.ToString();
                    }
                }
                break;
            default:
                m_extraInfo.gameObject.SetActive(false); ;
                break;
        }

        // Unavailable songs get no icon. A score of 1000000 on the current level shows
        // m_OmegaSprite. Otherwise m_newSprite shows only if no map of the song has a nonzero high
        // score.
        if (CPlayerInfo.checkSongAvailable(sd))
        {
            CSongList.MapData m = sd.GetMapByLevelName(CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName);
            if (m != null && CGlobalMgr.SaveMgr.saveData.Maps[m.id].HighScore == 1000000)
            {
                m_icon.gameObject.SetActive(true);
                m_icon.sprite = m_OmegaSprite;
            }
            else
            {
                m_icon.gameObject.SetActive(true);
                m_icon.sprite = m_newSprite;
                foreach (CSongList.MapData map in sd.Maps)
                {
                    if (CGlobalMgr.SaveMgr.saveData.Maps[map.id].HighScore != 0)
                    {
                        m_icon.gameObject.SetActive(false);
                        m_icon.sprite = null;
                        break;
                    }
                }
            }
        }
        else
        {
            m_icon.gameObject.SetActive(false);
        }
    }

    public void setTo(CSongList.SongData sd, Vector3 Pos, float fontSize,Color color)
    {
        // The size passed in is doubled before use, so callers give half the final characterSize.
        fontSize *= 2f;

        timer = 0.2f;
        fadeTime = 0.2f;
        // colorFrom comes from the displayed color, which already includes the inner tint.
        colorFrom = m_text.color;
        colorTo = color;
        fontSize0 = m_text.characterSize;
        fontSize1 = fontSize;
        pos0 = transform.localPosition;
        pos1 = Pos;

        // Position, size and color are applied at once. Because timer equals fadeTime, Update's
        // outer block does not step after this call.
        transform.localPosition = Pos;
        m_text.characterSize = fontSize;
        m_text.color = color*colorInnerCurrent;
        // The label and the icon take the full combined color, alpha included. Update later
        // overrides only the icon's color, and only while an inner fade runs.
        m_extraInfo.color = m_text.color;
        m_icon.color = m_text.color;

        // Applies the same icon rule as SetUp.
        if (CPlayerInfo.checkSongAvailable(sd))
        {
            CSongList.MapData m = sd.GetMapByLevelName(CSingleton<CFreePlaySceneMgr>.Instance.m_currentLeveName);
            if (m!=null && CGlobalMgr.SaveMgr.saveData.Maps[m.id].HighScore == 1000000) {
                m_icon.gameObject.SetActive(true);
                m_icon.sprite = m_OmegaSprite;
            }
            else
            {
                m_icon.gameObject.SetActive(true);
                m_icon.sprite = m_newSprite;
                foreach (CSongList.MapData map in sd.Maps)
                {
                    if (CGlobalMgr.SaveMgr.saveData.Maps[map.id].HighScore != 0)
                    {
                        m_icon.gameObject.SetActive(false);
                        m_icon.sprite = null;
                        break;
                    }
                }
            }
        }
        else
        {
            m_icon.gameObject.SetActive(false);
        }

    }

    public void fadeInnerTo(Vector3 Pos, Color color,float time)
    {
        // A zero or negative time applies the target at once and marks the inner transition as
        // finished.
        if(time <= 0) {
            timerInner = 0.2f;
            fadeTimeInner = 0.2f;
            m_text.transform.localPosition = Pos;
            colorInnerCurrent = color;
            // The outer color is recomputed with the new tint, so the change shows without waiting
            // for Update.
            m_text.color = Color.Lerp(colorFrom, colorTo, Mathf.Clamp01(timer / fadeTime)) * colorInnerCurrent;
        } else
        {
            // Resetting timerInner to 0 makes Update run the inner block for `time` seconds,
            // starting from the current position and tint.
            timerInner = 0f;
            fadeTimeInner = time;
            pos0Inner = m_text.transform.localPosition;
            pos1Inner = Pos;
            colorFromInner = colorInnerCurrent;
            colorToInner = color;
        }
    }
}
