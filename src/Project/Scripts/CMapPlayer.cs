/*
 * Runs one play session of a rhythm chart. It loads the chart's audio and note lists into up to
 * three note regions, then drives them each frame with a bar position taken from a stopwatch that
 * is aligned to the audio. Score, combo, hit counts and HP are kept up to date by the per-note hit
 * callbacks. Awake picks the timing windows and resets the counters; the load coroutine then
 * fetches the cover, calls setMapAsset (which rescales those windows and builds the regions) and
 * finally starts play. Update advances notes through playUpdate and watches for the audio ending,
 * after which endGame or gameOver runs once, guarded by _isEnded.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
public class CMapPlayer : CSingleton<CMapPlayer> {
    /// <summary>
    /// Per-difficulty timing windows. Awake copies one set into the static PREFECT_TIME, GOOD_TIME
    /// and MISS_TIME below, and setMapAsset then rescales those copies by tempo.
    /// </summary>
    private const float PREFECT_TIME_HARD = 0.0390625f;
    private const float GOOD_TIME_HARD = 0.1015625f;
    private const float MISS_TIME_HARD = 0.15625f;
    private const float PREFECT_TIME_NORMAL = 0.0390625f;
    private const float GOOD_TIME_NORAML = 0.125f;
    private const float MISS_TIME_NORMAL = 0.15625f;
    private const float PREFECT_TIME_BASIC = 0.125f * 0.5f;
    private const float GOOD_TIME_BASIC = 0.125f;
    private const float MISS_TIME_BASIC = 0.15625f;
    /// <summary>
    /// Public statics shared by every instance. Awake, load and setMapAsset overwrite them each
    /// session, so these initial values only matter before that. TOTAL_NOTES is the divisor in the
    /// m_score formula.
    /// </summary>
    public static float DROP_SPEED = 1f;
    public static int TOTAL_NOTES = 0;
    public static float PREFECT_TIME = 0.03125f;
    public static float GOOD_TIME = 0.09375f;
    public static float MISS_TIME = 0.15625f;

    [System.Serializable]
    private class ReferenceAssignment {
        public CMP_NoteRegion m_regionPiano = null;
        public CMP_NoteRegion m_regionLeft = null;
        public CMP_NoteRegion m_regionRight = null;
        public CMP_GradeMeter m_grade1 = null;
        public CMP_GradeMeter m_grade2 = null;
        public CMP_ScoreMeter m_score = null;
        public CMP_ComboMeter m_combo = null;
        public CMP_BGAnim m_bgAnim = null;
        public GameObject m_prefabPad = null;
        public GameObject m_prefabMixer = null;
        public SpriteRenderer m_flick = null;
        public CMP_TimeLine m_timeLine = null;
        public GameObject m_resultScreen = null;
        public GameObject m_gameOverScreen = null;
        public Transform m_center = null;
        public Transform m_left = null;
        public Transform m_right = null;
        public CMP_RegionSystem m_system = null;
        public CMP_PianoUnderInfo m_songInfo = null;
        public CMP_HPBar m_hpbar = null;
        public AudioSource m_audioSource = null;
        public SpriteRenderer m_background = null;
    }

    /// <summary>
    /// Stored in the global CGlobalMgr.MapPlayer state rather than on this object, so it holds
    /// whatever was placed there before this scene loaded. Assigning it also rebuilds the session
    /// through setMapAsset.
    /// </summary>
    public CMapAsset m_mapAsset
    {
        get
        {
            return CGlobalMgr.MapPlayer.get().m_asset;
        }
        set
        {
            CGlobalMgr.MapPlayer.get().m_asset = value;
            setMapAsset(value);
        }
    }

    /// <summary>
    /// Creates a default CMP_Mode in the global state on first read, so callers never receive null.
    /// </summary>
    public CMP_Mode m_mode
    {
        get
        {
            CMP_Mode mode = CGlobalMgr.MapPlayer.get().m_mode;
            if (mode == null)
                CGlobalMgr.MapPlayer.get().m_mode = new CMP_Mode();
            return CGlobalMgr.MapPlayer.get().m_mode;
        }
        set { CGlobalMgr.MapPlayer.get().m_mode = value; }
    }
    [HideInInspector]
    public UnityEngine.Sprite m_cover;

    [SerializeField]
    int lockA=-25480540;
    [SerializeField]
    int lockB=254050;
    [SerializeField]
    ReferenceAssignment _reference = new ReferenceAssignment();
    int _not_num_perfect,_not_num_good,_not_num_miss;
    int _not_score;
    int _not_hp;
    int _not_combo_peak;
    int _not_combo;
    int _num_Perfect{get{return _not_num_perfect ^lockA;} set{_not_num_perfect=value^lockA;}}
    int _num_Good{get{return _not_num_good ^lockA;} set{_not_num_good=value^lockA;}}
    int _num_Miss{get{return _not_num_miss ^lockA;} set{_not_num_miss=value^lockA;}}
    int _score{get{return _not_score ^lockA;} set{_not_score=value^lockA;}}
    public int m_score
    {
        get { return _score; }
        set {
            // The assigned value is ignored: the setter recomputes the score from the counters,
            // which is why callers write m_score = m_score. Perfects weigh 920000, Goods 552000
            // and peak combo 80000, each scaled by count over TOTAL_NOTES. For 100 notes with 50
            // Perfect, 50 Good and a peak of 100, that gives 460000 + 276000 + 80000 = 816000. An
            // all-Perfect full combo gives 1000000.
            _score = (int)(920000L * _num_Perfect / TOTAL_NOTES) +(int)(552000d * _num_Good / TOTAL_NOTES)+ (int)(80000L * _combo_peak / TOTAL_NOTES);
            _reference.m_score.setNumbers(_score);
        }
    }
    public int m_num_Perfect { get { return _num_Perfect; } }
    public int m_num_Good { get { return _num_Good; } }
    public int m_num_Miss { get { return _num_Miss; } }
     int _hp{get{return _not_hp ^lockB;} set{_not_hp=value^lockB;}}
    /// <summary>
    /// HpMultiple is a percentage bonus, so a value of 50 gives 10000 × 1.5 = 15000.
    /// </summary>
    public int m_hp_max { get { return (int)(10000 * (1f + m_mode.HpMultiple / 100f)); } }

    public int m_hp
    {
        get { return _hp; }
        set
        {
            // Without Bleed the setter does nothing, so HP keeps the 0 set in Awake and damage
            // never reaches gameOver. With Bleed, any value at or below 0 calls gameOver first;
            // the value is then clamped to 0..m_hp_max and shown on the bar as a 0..1 fraction.
            if (m_mode.Bleed)
            {
                if (value <= 0)
                    gameOver();
                _hp = Mathf.Clamp(value, 0, m_hp_max);
                _reference.m_hpbar.hp = (float)_hp / (float)m_hp_max;
            }
        }
    }
    /// <summary>
    /// Turns the percentage heal bonus into a factor. HealMultiple 100 gives 2, so a Perfect heals
    /// (int)(20 × 2) = 40.
    /// </summary>
    public float m_heal_multiple { get { return (m_mode.HealMultiple / 100f + 1); } }

     int _combo_peak{get{return _not_combo_peak ^lockB;} set{_not_combo_peak=value^lockB;}}
    public int m_combo_peak
    {
        get { return _combo_peak; }
    }
     int _combo{get{return _not_combo ^lockB;} set{_not_combo=value^lockB;}}
    public int m_combo
    {
        get { return _combo; }
        // Raising the combo also raises the peak, which the score formula uses. Resetting the
        // combo to 0 leaves the peak untouched.
        set
        {
            _combo = value;
            if (_combo > _combo_peak)
                _combo_peak = _combo;
            _reference.m_combo.setNumbers(_combo);
        }
    }

    public bool m_isPlaying
    {
        get { return _isPlaying; }
        // Routed through setPlaying, so setting true only takes effect after resume's one-second
        // wait.
        set { setPlaying(value); }
    }
    bool _isPlaying;

    public bool isEnded
    {
        get { return _isEnded; }
        set { _isEnded = value; }
    }
    bool _isEnded;
    /// <summary>
    /// Audio time from the previous Update, used to notice the clip dropping back to 0.
    /// </summary>
    float lastPlayTime;

    /// <summary>
    /// Current chart position in bars, recomputed by playUpdate and resume from the audio-aligned
    /// clock.
    /// </summary>
    public double barTime;

    Stopwatch stopWatch;
    long systemTimeStart;
    double systemTimeStartF;
    /// <summary>
    /// Seconds since Awake, taken from the stopwatch's milliseconds, or from the level-load clock
    /// if there is no stopwatch.
    /// </summary>
    double systemTimeNow
    {
        get
        {
            if (stopWatch != null)
                return (stopWatch.ElapsedMilliseconds - systemTimeStart) / 1000.0;
            else
                return Time.timeSinceLevelLoad - systemTimeStartF;
        }
    }

    /// <summary>
    /// Clock reading at which the audio stood at position 0. resume sets it so that systemTimeNow -
    /// AudioTimeOffset tracks the song position.
    /// </summary>
    double AudioTimeOffset = 0f;

    /// <summary>
    /// Added to the song position before it is converted to bars; load fills it from the saved
    /// setting.
    /// </summary>
    public float calibration;
    [HideInInspector]
    public int hitCountSlowN = 0;
    [HideInInspector]
    public int hitCountFastN = 0;
    [HideInInspector]
    public float hitFastTime = -1f;

    /// <summary>
    /// One judged note on the session's score graph. time is the note's chart time, and value is 1
    /// for Perfect, 0.6 for Good and 0 for Miss. CompareTo orders by time only, so the list can be
    /// sorted chronologically, while Equals also requires an equal value.
    /// </summary>
    public class ScoreMapUnit : System.IEquatable<ScoreMapUnit>, System.IComparable<ScoreMapUnit>
    {
        public float time;
        public float value;

        public int CompareTo(ScoreMapUnit other)
        {
            return time.CompareTo(other.time);
        }

        public bool Equals(ScoreMapUnit other)
        {
            return (time == other.time)
                && (value == other.value);
        }
    }

    /// <summary>
    /// Appended in judgement order by the hit callbacks, not in chart order.
    /// </summary>
    public List<ScoreMapUnit> m_scoreMap = new List<ScoreMapUnit>();

    /// <summary>
    /// Both OnEnable and Reset take the AudioSource on this object, replacing any Inspector value.
    /// </summary>
    void OnEnable()
    {
        _reference.m_audioSource = GetComponent<AudioSource>();
    }

    void Reset()
    {
        _reference.m_audioSource = GetComponent<AudioSource>();
    }

    void Awake()
    {
        try
        {
            stopWatch = new Stopwatch();
        }
        catch (System.Exception)
        {
        }
        if (stopWatch != null)
        {
            stopWatch.Start();
        }
        // Both clock origins are recorded so that systemTimeNow starts near 0 whichever source it
        // reads.
        systemTimeStart = stopWatch.ElapsedMilliseconds;
        systemTimeStartF = Time.timeSinceLevelLoad;

        // Timing windows follow the chart's level. BASIC and NORMAL use their own sets; any other
        // level, or a missing asset or song data, uses the HARD set. These must be in place before
        // setMapAsset, which multiplies the current statics rather than the constants.
        if (m_mapAsset != null && m_mapAsset.songData != null)
        {
            EMapLevelName mln = m_mapAsset.songData[m_mapAsset.m_mapID].LevelName;
            if (mln == EMapLevelName.BASIC)
            {
                PREFECT_TIME = PREFECT_TIME_BASIC;
                GOOD_TIME = GOOD_TIME_BASIC;
                MISS_TIME = MISS_TIME_BASIC;
            }
            else if (mln == EMapLevelName.NORMAL)
            {

                PREFECT_TIME = PREFECT_TIME_NORMAL;
                GOOD_TIME = GOOD_TIME_NORAML;
                MISS_TIME = MISS_TIME_NORMAL;
            }
            else
            {
                PREFECT_TIME = PREFECT_TIME_HARD;
                GOOD_TIME = GOOD_TIME_HARD;
                MISS_TIME = MISS_TIME_HARD;
            }
        }
        else
        {
            PREFECT_TIME = PREFECT_TIME_HARD;
            GOOD_TIME = GOOD_TIME_HARD;
            MISS_TIME = MISS_TIME_HARD;
        }

        // Counters are zeroed through their properties so the stored fields get the XOR encoding.
        // m_hp goes through its setter, which fills HP only when Bleed is on.
        _hp = 0;
        _num_Good = 0;
        _num_Miss = 0;
        _num_Perfect = 0;

        _combo_peak = 0;
        _combo = 0;
        _score = 0;
        m_hp = m_hp_max;

        // When the mode's raw exp field is 0, ExpMultiple is set to 0 and then raised to 100 while
        // the player still has double-experience time left.
        if (m_mode._not_expMultiple == 0)
        {
            m_mode.ExpMultiple = 0;
            CPlayerInfo.checkDoubleExp();
            if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.DoubleExpTimeLeft > 0)
                m_mode.ExpMultiple = 100;
        }
        // Accel levels 2 and 1 cut scroll speed to 68% and 80%. This multiplies the shared mode's
        // speed in place.
        if (m_mode.Accel == 2)
            m_mode.speed *= 0.68f;
        else if (m_mode.Accel == 1)
            m_mode.speed *= 0.8f;
    }

    void Start()
    {
        StartCoroutine(load());
    }

    IEnumerator load()
    {
        if (m_mapAsset != null)
        {
            // Fall speed is mode speed over tempo times 45: speed 1 at 45 bars per minute gives 1,
            // and at 90 it gives 0.5.
            DROP_SPEED = m_mode.speed / m_mapAsset.m_barPerMin * 45;
            if (CSongList.songList != null)
            {
                CSongList.SongData sd = CSongList.songList.getByMapID(m_mapAsset.m_mapID);
                if (sd != null)
                {
                    CLoadPkgMgr.CLoadPkgAsynOp<Sprite> coverLoadPkg = new CLoadPkgMgr.CLoadPkgAsynOp<Sprite>();
                    // The cover is awaited before setMapAsset, because setMapAsset uses m_cover as
                    // the background when BGA is on and the chart has no background prefab.
                    yield return StartCoroutine(coverLoadPkg.getAsyn(sd.Cover.id));
                    m_cover = coverLoadPkg.obj;
                }
            }
            setMapAsset(m_mapAsset);
        }
        else
        {
            // With no chart asset, the free-play state supplies the speed and loads the content
            // into this object itself.
            CSaveFactory2.MapMod mod = CGlobalMgr.SaveMgr.saveData.GetMod(CGlobalMgr.FreePlay.get().pageType);
            DROP_SPEED = mod.speed;
            CGlobalMgr.FreePlay.load(gameObject, CGlobalMgr.FreePlay.get().pageType);
        }
        yield return 0;
        AudioSource audioS = GetComponent<AudioSource>();
        audioS.Play();
        audioS.Stop();
        yield return 0;
        calibration = CGlobalMgr.SaveMgr.saveData.Setting.Calibration;
        yield return 0;
        if (_reference.m_songInfo != null)
        {
            _reference.m_songInfo.setUp();
        }
        _reference.m_hpbar.setUp();
        // Sends MapPlayerPreload to this object and its children; this class's own handler is
        // empty.
        BroadcastMessage("MapPlayerPreload");

        _reference.m_center.gameObject.SetActive(false);
        _reference.m_left.gameObject.SetActive(false);
        _reference.m_right.gameObject.SetActive(false);
        _reference.m_timeLine.gameObject.SetActive(false);
        _reference.m_system.gameObject.SetActive(false);

        GC.Collect();
        Shader.WarmupAllShaders();
        // With a loading scene, the start animation begins and play starts in loadEnd's callback.
        // Otherwise play starts at once and the default animation runs.
        if (CLoadScene.g_instance != null)
        {
            GetComponent<Animation>().Play("_anim_MapPlayer_start");
            yield return 0;
            CLoadScene.g_instance.loadEnd(delegate {

                m_isPlaying = true;
            });
        }
        else
        {
            m_isPlaying = true;
            GetComponent<Animation>().Play();
        }
    }

    void MapPlayerPreload()
    {

    }

    void Update()
    {
        if (!_isEnded && _reference.m_audioSource.clip != null)
        {
            // The song counts as over when the audio time falls back to 0 after being nonzero, or
            // exactly equals the clip length. This check runs even while paused; the _isEnded
            // guard in endGame keeps it to one call.
            if ((lastPlayTime > _reference.m_audioSource.time && lastPlayTime != 0 && _reference.m_audioSource.time == 0)
                || (_reference.m_audioSource.time == _reference.m_audioSource.clip.length))
            {
                endGame();
            }
            lastPlayTime = _reference.m_audioSource.time;
        }

        // Notes advance only while the audio is playing and resume has set _isPlaying.
        if (!_isEnded && _reference.m_audioSource.isPlaying && m_isPlaying)
        {
            playUpdate();
        }
    }

    /// <summary>
    /// Ends the session once: it pauses, puts the game-over screen under this object and reports a
    /// non-cleared result when song and map data are found. Unlike endGame, it writes nothing to
    /// the save.
    /// </summary>
    void gameOver()
    {
        if (_isEnded)
            return;
        _isEnded = true;
        setPlaying(false);

        GameObject go = Instantiate(_reference.m_gameOverScreen) as GameObject;
        CMP_GameOverScreen goScreen = go.GetComponent<CMP_GameOverScreen>();
        goScreen.transform.parent = transform;
        goScreen.transform.position = Vector3.zero;
        goScreen.setup();

        CSongList.MapData mapData = CSongList.songList.getMapData(m_mapAsset.m_mapID);
        CSongList.SongData songData = CSongList.songList.getByMapID(m_mapAsset.m_mapID);
        if(mapData!=null && songData!=null)
            CAnalytics.FreePlayGameOver(songData.id, mapData.LevelName.ToString(), false, m_score, GetComponent<AudioSource>().time, m_mode);
    }

    void endGame()
    {
        if (_isEnded)
            return;
        // The flag is set before the coroutine's delays, so Update and gameOver stop acting at
        // once.
        _isEnded = true;
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.ended();
        StartCoroutine(endGameCoroutine());
    }

    IEnumerator endGameCoroutine()
    {
        yield return 0;
        GameObject go = Instantiate(_reference.m_resultScreen) as GameObject;

        yield return new WaitForSeconds(0.1f);

        go.transform.parent = transform;
        // Placed 10000 units up while its preload coroutine runs, before the end animation plays.
        go.transform.localPosition = new Vector3(0, 10000, 0);
        CMP_ResultScreen rs_screen = go.GetComponent<CMP_ResultScreen>();

        yield return StartCoroutine(rs_screen.preload());

        yield return new WaitForSeconds(0.1f);
        GetComponent<Animation>().Play("_anim_MapPlayer_end");

        _reference.m_score.fadeOut();
        _reference.m_combo.fadeOut();
        yield return new WaitForSeconds(0.5f);
        _reference.m_score.gameObject.SetActive(false);
        _reference.m_combo.gameObject.SetActive(false);
        _reference.m_grade1.gameObject.SetActive(false);
        _reference.m_grade2.gameObject.SetActive(false);
        yield return 0;

        // Records and experience are written only when no auto mode is on. SetNewScore receives
        // the old high score because it is called before md is changed. A new high score also
        // stores its hit counts and modifiers, while the best combo is updated independently of
        // the score.
        CSaveFactory2.MapData md = CGlobalMgr.SaveMgr.saveData.Maps[m_mapAsset.m_mapID];
        if (!m_mode.LAuto && !m_mode.PAuto && !m_mode.RAuto)
        {
            rs_screen.SetNewScore(md.HighScore < m_score, md.HighScore, (md.Combo < m_combo_peak));
            if (md.HighScore < m_score)
            {
                md.HighScore = m_score;
                md.Prefect = m_num_Perfect;
                md.Good = m_num_Good;
                md.Miss = m_num_Miss;
                md.ModHighScore.Accel = m_mode.Accel;
                md.ModHighScore.Bleed = m_mode.Bleed;
                md.ModHighScore.Mirror = m_mode.Mirror;
                md.ModHighScore.Narrow = m_mode.Narrow;
            }
            if (md.Combo < m_combo_peak)
            {
                md.Combo = m_combo_peak;
            }

            // Experience comes from song level, score and ExpMultiple as a factor (100 becomes 1).
            // The bar is shown from the rank and experience before the gain, then the gain is
            // added and the save written.
            int exp = CPlayerInfo.CalcExp(CSongList.songList.getByMapID(m_mapAsset.m_mapID)[m_mapAsset.m_mapID].level, m_score, m_mode.ExpMultiple / 100f, true);
            rs_screen.m_expBar.setup(CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank, CGlobalMgr.SaveMgr.saveData.PlayerInfo.Experience, exp, m_mode.ExpMultiple);
            CPlayerInfo.addExp(exp);

            CGlobalMgr.SaveMgr.Save();

            CSocial.g_instance.checkGameAchievement(this);

            if (CSocial.g_instance.isLeaderBoardAvailable(m_mapAsset.m_mapID))
            {
                rs_screen.rankingUpload();
            }

            rs_screen.cloudUpload();
        }
        else
        {
            // Auto play shows the experience bar with no gain.
            rs_screen.m_expBar.setup(CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank, CGlobalMgr.SaveMgr.saveData.PlayerInfo.Experience, 0, 1);
        }

        CPlayerInfo.checkDoubleExp();

        CSongList.MapData mapD = CSongList.songList.getMapData(m_mapAsset.m_mapID);
        CSongList.SongData songD = CSongList.songList.getByMapID(m_mapAsset.m_mapID);
        if (mapD != null && songD != null)
            CAnalytics.FreePlayGameOver(songD.id, mapD.LevelName.ToString(), true, m_score, GetComponent<AudioSource>().time, m_mode);

        rs_screen.startPlay();
        yield return new WaitForSeconds(2f);

        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.gameObject.SetActive(false);
    }

    void playUpdate()
    {

        // Song position in seconds is clock minus offset plus calibration. At 40 bars per minute
        // with offset 0, 30 s gives bar 30 / 60 × 40 = 20.
        double now = systemTimeNow - AudioTimeOffset + calibration;

        barTime = now / 60 * m_mapAsset.m_barPerMin + m_mapAsset.m_timeOffset;

        hitCountSlowN = 0;
        hitFastTime = -1;
        hitCountFastN = 0;

        if (_reference.m_regionPiano != null)
            _reference.m_regionPiano.updateNoteTime(barTime);
        if (_reference.m_regionLeft != null)
            _reference.m_regionLeft.updateNoteTime(barTime);
        if (_reference.m_regionRight != null)
            _reference.m_regionRight.updateNoteTime(barTime);

        // Alpha |frac(bar) − 0.5| + 0.5 is 1 at each bar start and 0.5 at the half bar. For
        // example, bar 20.25 gives 0.75.
        _reference.m_flick.color = new Color(1, 1, 1, Mathf.Abs((float)barTime % 1f - 0.5f) + 0.5f);

        // Timeline position is song time over clip length, a 0..1 fraction.
        _reference.m_timeLine.setTime((float)now / _reference.m_audioSource.clip.length);
    }

    public void setMapAsset(CMapAsset mapAsset)
    {
        // Reads m_mapAsset from the global state rather than the argument, so the property setter
        // stores the asset before calling here.
        if (m_mapAsset != null)
        {
            _reference.m_audioSource.clip = m_mapAsset.m_audio;

            // Windows widen in proportion above 40 bars per minute and narrow below 30: 60 gives
            // ×1.5, 20 gives ×2/3, and 30 to 40 leaves them as they are. Because the current
            // statics are multiplied, Awake must set them first.
            float halfSpeedThreshold = 40;
            if (m_mapAsset.m_barPerMin > halfSpeedThreshold)
            {
                PREFECT_TIME = PREFECT_TIME * m_mapAsset.m_barPerMin / halfSpeedThreshold;
                GOOD_TIME = GOOD_TIME * m_mapAsset.m_barPerMin / halfSpeedThreshold;
                MISS_TIME = MISS_TIME * m_mapAsset.m_barPerMin / halfSpeedThreshold;
            }

            float doubleSpeedThreshold = 30;
            if (m_mapAsset.m_barPerMin < doubleSpeedThreshold)
            {
                PREFECT_TIME = PREFECT_TIME * m_mapAsset.m_barPerMin / doubleSpeedThreshold;
                GOOD_TIME = GOOD_TIME * m_mapAsset.m_barPerMin / doubleSpeedThreshold;
                MISS_TIME = MISS_TIME * m_mapAsset.m_barPerMin / doubleSpeedThreshold;
            }

            // The old background is destroyed, and a new one is built from the chart's prefab when
            // BGA is on. If that prefab has its own camera, the main camera clears depth only.
            if (_reference.m_bgAnim != null)
                DestroyImmediate(_reference.m_bgAnim.gameObject);
            if (m_mode.EnableBGA == CMP_Mode.BGAMode.ON && m_mapAsset.m_GPBackground != null)
            {
                GameObject go = Instantiate(m_mapAsset.m_GPBackground) as GameObject;
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                _reference.m_bgAnim = go.GetComponent<CMP_BGAnim>();
                if (_reference.m_bgAnim.m_camera != null)
                {
                    CMP_Camera.g_camera.clearFlags = CameraClearFlags.Depth;
                }
            }
            else if (m_mode.EnableBGA == CMP_Mode.BGAMode.ON && m_mapAsset.m_GPBackground == null)
            {
                _reference.m_background.sprite = m_cover;
            }

            //Constructing Regions
            if ((!m_mode.Mirror && (m_mapAsset.m_leftRegion == EMapPlayRegionType.PAD))
                || (m_mode.Mirror && (m_mapAsset.m_rightRegion == EMapPlayRegionType.PAD)))
            {
                if (_reference.m_regionLeft != null)
                {
                    DestroyImmediate(_reference.m_regionLeft.gameObject);
                }
                GameObject go = Instantiate(_reference.m_prefabPad) as GameObject;
                go.transform.parent = _reference.m_left;
                _reference.m_regionLeft = go.GetComponent<CMP_RegionPad>();
            }

            if ((!m_mode.Mirror && (m_mapAsset.m_rightRegion == EMapPlayRegionType.PAD))
                || (m_mode.Mirror && (m_mapAsset.m_leftRegion == EMapPlayRegionType.PAD)))
            {
                if (_reference.m_regionRight != null)
                {
                    DestroyImmediate(_reference.m_regionRight.gameObject);
                }
                GameObject go = Instantiate(_reference.m_prefabPad) as GameObject;
                go.transform.parent = _reference.m_right;
                _reference.m_regionRight = go.GetComponent<CMP_RegionPad>();
            }

            if ((!m_mode.Mirror && (m_mapAsset.m_leftRegion == EMapPlayRegionType.MIXER))
                || (m_mode.Mirror && (m_mapAsset.m_rightRegion == EMapPlayRegionType.MIXER)))
            {
                if (_reference.m_regionLeft != null)
                {
                    DestroyImmediate(_reference.m_regionLeft.gameObject);
                }
                GameObject go = Instantiate(_reference.m_prefabMixer) as GameObject;
                go.transform.parent = _reference.m_left;
                _reference.m_regionLeft = go.GetComponent<CMP_RegionMixer>();
            }

            if ((!m_mode.Mirror && (m_mapAsset.m_rightRegion == EMapPlayRegionType.MIXER))
                || (m_mode.Mirror && (m_mapAsset.m_leftRegion == EMapPlayRegionType.MIXER)))
            {
                if (_reference.m_regionRight != null)
                {
                    DestroyImmediate(_reference.m_regionRight.gameObject);
                }
                GameObject go = Instantiate(_reference.m_prefabMixer) as GameObject;
                go.transform.parent = _reference.m_right;
                _reference.m_regionRight = go.GetComponent<CMP_RegionMixer>();
            }

            if ((!m_mode.Mirror && m_mapAsset.m_leftRegion == EMapPlayRegionType.NONE)
                || (m_mode.Mirror && m_mapAsset.m_rightRegion == EMapPlayRegionType.NONE))
            {
                if (_reference.m_regionLeft != null)
                {
                    DestroyImmediate(_reference.m_regionLeft.gameObject);
                }
                _reference.m_regionLeft = null;
            }

            if ((!m_mode.Mirror && m_mapAsset.m_rightRegion == EMapPlayRegionType.NONE)
                || (m_mode.Mirror && m_mapAsset.m_leftRegion == EMapPlayRegionType.NONE))
            {
                if (_reference.m_regionRight != null)
                {
                    DestroyImmediate(_reference.m_regionRight.gameObject);
                }
                _reference.m_regionRight = null;
            }

            // TOTAL_NOTES counts NORMAL, HOLD, SUB and CHAIN notes in every region that exists;
            // other types don't enter the score divisor. Sub notes are linked by ID within the
            // same list before the list is handed to the region.
            TOTAL_NOTES = 0;

            if (_reference.m_regionPiano != null)
            {
                foreach (var note in m_mapAsset.m_notes.m_notes)
                {
                    if (note.m_type == EMapNoteType.NORMAL || note.m_type == EMapNoteType.HOLD || note.m_type == EMapNoteType.SUB || note.m_type == EMapNoteType.CHAIN)
                    {
                        TOTAL_NOTES++;
                        if (note.m_subId != -1)
                        {
                            note.m_subNote = m_mapAsset.m_notes.getByID(note.m_subId);
                        }
                    }
                }
                _reference.m_regionPiano.setNoteList(this.m_mapAsset.m_notes, EMapPlayRegionSide.CENTER);
            }

            if (_reference.m_regionLeft != null)
            {
                CMapNoteListAsset noteList = m_mapAsset.m_notesLeft;
                // Under Mirror, the left region plays the right note list, and the right region
                // does the reverse.
                if (m_mode.Mirror)
                    noteList = m_mapAsset.m_notesRight;
                foreach (var note in noteList.m_notes)
                {
                    if (note.m_type == EMapNoteType.NORMAL || note.m_type == EMapNoteType.HOLD || note.m_type == EMapNoteType.SUB || note.m_type == EMapNoteType.CHAIN)
                    {
                        if (note.m_subId != -1)
                        {
                            note.m_subNote = noteList.getByID(note.m_subId);
                        }
                        TOTAL_NOTES++;
                    }
                }
                _reference.m_regionLeft.setNoteList(noteList, EMapPlayRegionSide.LEFT);
            }

            if (_reference.m_regionRight != null)
            {
                CMapNoteListAsset noteList = m_mapAsset.m_notesRight;
                if (m_mode.Mirror)
                    noteList = m_mapAsset.m_notesLeft;
                foreach (var note in noteList.m_notes)
                {
                    if (note.m_type == EMapNoteType.NORMAL || note.m_type == EMapNoteType.HOLD || note.m_type == EMapNoteType.SUB || note.m_type == EMapNoteType.CHAIN)
                    {
                        if (note.m_subId != -1)
                        {
                            note.m_subNote = noteList.getByID(note.m_subId);
                        }
                        TOTAL_NOTES++;
                    }
                }
                _reference.m_regionRight.setNoteList(noteList, EMapPlayRegionSide.RIGHT);
            }
        }
        else
        {
            // Without an asset, the audio is cleared and the side regions are removed; the piano
            // region stays.
            _reference.m_audioSource.clip = null;
            if (_reference.m_regionRight != null)
            {
                DestroyImmediate(_reference.m_regionRight.gameObject);
            }
            _reference.m_regionRight = null;
            if (_reference.m_regionLeft != null)
            {
                DestroyImmediate(_reference.m_regionLeft.gameObject);
            }
            _reference.m_regionLeft = null;
        }
    }

    /// <summary>
    /// The pad, mixer and piano callbacks for the same grade have the same effects. A Perfect heals
    /// 20 × heal factor, counts the hit, extends the combo, recomputes the score, shows the grade
    /// and logs a graph point of 1.
    /// </summary>
    public void padPrefect(INote note)
    {
        m_hp += (int)(20 * m_heal_multiple);
        _num_Perfect += 1;
        m_combo += 1;
        // Self-assignment runs the recompute in the m_score setter, so it has to follow the count
        // and combo updates.
        m_score = m_score;
        _reference.m_grade1.setGrade(ENoteHitGrade.PERFECT);
        _reference.m_grade2.setGrade(ENoteHitGrade.PERFECT);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 1;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.notePerfect(note);
    }

    public void padGood(INote note)
    {
        // A Good heals half as much as a Perfect and logs a graph point of 0.6.
        m_hp += (int)(10 * m_heal_multiple);
        _num_Good += 1;
        m_combo += 1;
        m_score = m_score;
        _reference.m_grade1.setGrade(ENoteHitGrade.GOOD);
        _reference.m_grade2.setGrade(ENoteHitGrade.GOOD);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 0.6f;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.noteGood(note);

    }

    public void padMiss(INote note)
    {
        // A miss costs a flat 500 HP with no modifier. The score isn't recomputed because misses
        // don't enter the formula, and the peak combo survives the reset.
        m_hp -= 500;
        _reference.m_grade1.setGrade(ENoteHitGrade.MISS);
        _reference.m_grade2.setGrade(ENoteHitGrade.MISS);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 0f;

        m_scoreMap.Add(smu);

        m_combo = 0;
        _num_Miss += 1;
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.noteMiss(note);

    }

    public void mixerPrefect(INote note)
    {
        m_hp += (int)(20 * m_heal_multiple);
        _num_Perfect += 1;
        m_combo += 1;
        m_score = m_score;
        _reference.m_grade1.setGrade(ENoteHitGrade.PERFECT);
        _reference.m_grade2.setGrade(ENoteHitGrade.PERFECT);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 1;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.notePerfect(note);
    }

    public void mixerGood(INote note)
    {
        m_hp += (int)(10 * m_heal_multiple);
        _num_Good += 1;
        m_combo += 1;
        m_score = m_score;
        _reference.m_grade1.setGrade(ENoteHitGrade.GOOD);
        _reference.m_grade2.setGrade(ENoteHitGrade.GOOD);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 0.6f;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.noteGood(note);

    }

    public void mixerMiss(INote note)
    {
        // Same effects as padMiss, done in a different order.
        m_hp -= 500;
        _reference.m_grade1.setGrade(ENoteHitGrade.MISS);
        _reference.m_grade2.setGrade(ENoteHitGrade.MISS);
        m_combo = 0;
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 0;
        m_scoreMap.Add(smu);
        _num_Miss += 1;
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.noteMiss(note);
    }

    public void pianoPrefect(INote note)
    {
        m_hp += (int)(20 * m_heal_multiple);
        _num_Perfect += 1;
        m_combo += 1;
        m_score = m_score;
        _reference.m_grade1.setGrade(ENoteHitGrade.PERFECT);
        _reference.m_grade2.setGrade(ENoteHitGrade.PERFECT);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 1;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.notePerfect(note);
    }

    public void pianoGood(INote note)
    {
        m_hp += (int)(10 * m_heal_multiple);
        _num_Good += 1;
        m_combo += 1;
        m_score = m_score;
        _reference.m_grade1.setGrade(ENoteHitGrade.GOOD);
        _reference.m_grade2.setGrade(ENoteHitGrade.GOOD);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 0.6f;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.noteGood(note);
    }

    public void pianoMiss(INote note)
    {
        // Same effects as padMiss; the HP change comes first, so gameOver can run before the combo
        // resets.
        m_hp -= 500;
        m_combo = 0;
        _num_Miss += 1;
        _reference.m_grade1.setGrade(ENoteHitGrade.MISS);
        _reference.m_grade2.setGrade(ENoteHitGrade.MISS);
        ScoreMapUnit smu = new ScoreMapUnit();
        smu.time = note.m_noteAsset.m_time;
        smu.value = 0;
        m_scoreMap.Add(smu);
        if (_reference.m_bgAnim != null)
            _reference.m_bgAnim.noteMiss(note);
    }

    public void play(float bar)
    {
        if (_reference.m_regionPiano != null)
            _reference.m_regionPiano.resetNoteTime(bar);
        if (_reference.m_regionLeft != null)
            _reference.m_regionLeft.resetNoteTime(bar);
        if (_reference.m_regionRight != null)
            _reference.m_regionRight.resetNoteTime(bar);

        _reference.m_audioSource.Stop();
        _reference.m_audioSource.Play();
        // Inverse of the bar formula: bar 20 at 40 bars per minute with offset 0 seeks to 20 / (40
        // / 60) = 30 s. The source is left paused there, and resume restarts it after one second.
        _reference.m_audioSource.time = (bar - m_mapAsset.m_timeOffset) / (m_mapAsset.m_barPerMin / 60);
        _reference.m_audioSource.Pause();

        StartCoroutine(resume());
    }

    void setPlaying(bool play)
    {
        // Repeated requests are ignored. Pausing takes effect at once, while resuming is delayed.
        if (play == _isPlaying)
            return;

        if (play)
        {
            StartCoroutine(resume());
        }
        else
        {
            _isPlaying = false;
            _reference.m_audioSource.Pause();
            if (_reference.m_bgAnim != null)
                _reference.m_bgAnim.pause();
        }
    }

    IEnumerator resume()
    {
        yield return new WaitForSeconds(1);
        _reference.m_audioSource.Play();

        double timeN = systemTimeNow;
        // The offset is the clock minus the audio position (timeSamples over frequency), so
        // playUpdate's clock-based time continues from the audio. For example, at clock 12 s with
        // audio at 30 s the offset is −18, so clock 13 reads 31.
        AudioTimeOffset = timeN - _reference.m_audioSource.timeSamples / (float)_reference.m_audioSource.clip.frequency;
        _isPlaying = true;

        double now = timeN - AudioTimeOffset + calibration;

        barTime = now / 60 * m_mapAsset.m_barPerMin + m_mapAsset.m_timeOffset;

        if (_reference.m_bgAnim != null)
        {

            if (_reference.m_bgAnim.m_camera != null)
            {
                CMP_Camera.g_camera.clearFlags = CameraClearFlags.Depth;
            }
            _reference.m_bgAnim.play();
        }
    }

    protected override void OnDestroy()
    {
        // Stops the stopwatch, then lets the singleton base run its own cleanup.
        if (stopWatch != null)
        {
            stopWatch.Stop();
        }

        base.OnDestroy();
    }

    void OnDrawGizmosSelected()
    {
        // Draws a 1920×1080 outline at this object's position while it is selected in the editor.
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.position, new Vector3(1920, 1080, 1));
    }
}
