using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The rules the map player rests on: judging windows, score, HP and exp.
public class MapPlayerRulesTests
{
    sealed class Note : INote
    {
        public CMapNoteAsset m_noteAsset { get; set; } = new CMapNoteAsset();
        public CNoteMovement m_noteMovement { get { return null; } }
        public bool m_noteDetection { get { return true; } }
        public void updateNoteTime(double time) { }
        public bool noteHit(Touch touch, ENoteHitGrade grade) { return false; }
        public void destroy() { }
    }

    // The MapPlayer scene with a map loaded, as the Loading scene hands it over (Bleed, a Premium mod, on a save that bought Premium).
    static CMapPlayer Load(string mapId, CMP_Mode mode)
    {
        if (mode.Bleed || mode.Accel != 0) InGame.Seed(300, null, 0, "Premium");
        else InGame.Start();
        CGlobalMgr.MapPlayer.get().m_asset = Resources.Load<CMapAsset>(mapId);
        CGlobalMgr.MapPlayer.get().m_mode = mode;
        SceneManager.LoadScene("MapPlayer");
        Engine.Frame();
        // until its load has set up the map and started the opening animation (with no map it goes back to song select)
        Animation opening = CMapPlayer.Instance.GetComponent<Animation>();
        // Stops after 600 frames, when the load cleared the map, or once the opening animation
        // plays or has advanced.
        for (int f = 0; f < 600 && CMapPlayer.Instance.m_mapAsset != null && !opening.isPlaying && opening["_anim_MapPlayer_start"].time == 0; f++)
            Engine.Frames(1);
        return CMapPlayer.Instance;
    }

    [Theory]
    [InlineData("_map_song1_normal", 0.0390625 * 1.5, 0.125 * 1.5, 0.15625 * 1.5)]   // NORMAL, 60 bars a minute
    [InlineData("_map_song1_hard", 0.0390625 * 1.5, 0.1015625 * 1.5, 0.15625 * 1.5)]  // HARD
    [InlineData("_map_tutorial", 0.0390625 * 22.5, 0.1015625 * 22.5, 0.15625 * 22.5)] // no song: HARD, 900 bars a minute
    [InlineData("_map_none", 0.0390625, 0.1015625, 0.15625)]                          // no map (back to song select): HARD
    public void JudgingWindowsFollowTheLevelNameAndTheBarsPerMinute(string mapId, double perfect, double good, double miss)
    {
        Load(mapId, new CMP_Mode());
        Assert.Equal(perfect, CMapPlayer.PREFECT_TIME, 5);
        Assert.Equal(good, CMapPlayer.GOOD_TIME, 5);
        Assert.Equal(miss, CMapPlayer.MISS_TIME, 5);
    }

    [Fact]
    public void ScoreCountsPerfectsGoodsAndTheComboPeak()
    {
        CMapPlayer mp = Load("_map_song1_normal", new CMP_Mode());
        Assert.Equal(9, CMapPlayer.TOTAL_NOTES);
        mp.padPrefect(new Note()); mp.pianoPrefect(new Note()); mp.mixerGood(new Note()); mp.padMiss(new Note());

        // With 9 notes, integer division gives 204444 + 61333 + 26666 = 292443; a perfect is worth
        // 920000 and a good 552000, plus 80000 per note of the combo peak.
        Assert.Equal(920000 * 2 / 9 + 552000 / 9 + 80000 * 3 / 9, mp.m_score);
        // The miss ends the combo but keeps the peak of 3.
        Assert.Equal((3, 0), (mp.m_combo_peak, mp.m_combo));

        // the score meter rolls up to the score and stops there, on a device drawing up to 250 frames a second
        Engine.Frames(30);
        mp.pianoPrefect(new Note());
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int f = 1; f <= 150; f++)
            for (Engine.Frame(); clock.Elapsed.TotalMilliseconds < f * 4;) System.Threading.Thread.Yield();
        // The meter shows the score padded to seven digits.
        Assert.Equal(mp.m_score.ToString("0000000"), GameObject.Find("MapPlayer/Score").GetComponent<CMP_ScoreMeter>().m_numberView.number);
    }

    [Fact]
    public void PlayingFromABarSeeksTheSongToThatBarLessTheMapsOffset()
    {
        CMapPlayer mp = Load("_map_song3_hard", new CMP_Mode());   // 60 bars a minute, starts at bar 1
        mp.play(2.5f);
        // Bar 2.5 at 60 bars a minute is 2.5 s, less the 1 s of the map starting at bar 1.
        Assert.Equal(1.5f, mp.GetComponent<AudioSource>().time, 2);
    }

    [Fact]
    public void WithAccelANoteLeavesTheHitLineFromWhereItStopped()
    {
        Load("_map_song1_normal", new CMP_Mode { Accel = 1 });
        CNoteMovement m = null;
        for (int i = 0; i < 400 && m == null; i++, Engine.Frames(1))
            m = Object.FindObjectsOfType<CNoteMovement>().FirstOrDefault(n => n.m_exitingTime > 0 && n.m_exitingTime < 1);
        Assert.Equal(Vector3.Lerp(m.m_endLoc, m.m_exitLoc, m.m_exitingTime).y, m.transform.localPosition.y, 1);
    }

    [Fact]
    public void BleedStartsAtTheBoostedMaximumHealsOnHitsAndEndsTheGameAtZero()
    {
        CMapPlayer mp = Load("_map_song1_normal", new CMP_Mode { Bleed = true, HpMultiple = 50, HealMultiple = 100 });
        // 15000 is the boosted maximum; a miss takes 500, a perfect heals 40 and a good 20.
        Assert.Equal(15000, mp.m_hp);
        mp.padMiss(new Note());
        mp.padPrefect(new Note());
        mp.padGood(new Note());
        Assert.Equal(15000 - 500 + 40 + 20, mp.m_hp);

        // From 14560, 29 misses would leave 60; the 30th takes HP to 0, not below.
        for (int i = 0; i < 30; i++) mp.pianoMiss(new Note());
        Assert.Equal(0, mp.m_hp);
        Assert.True(mp.isEnded);
        Assert.NotNull(GameObject.Find("GameOverScreen(Clone)"));
    }

    static CSaveFactory2.PlayerInfo Info { get { return CGlobalMgr.SaveMgr.saveData.PlayerInfo; } }

    [Fact]
    public void ExpGrowsWithLevelScoreGradeAndBoostAndTheRankStopsAtTheCap()
    {
        InGame.Start();
        Assert.Equal(374, CPlayerInfo.CalcExp(3, 1000000, 0f, false));   // (45 * 3^1.08 + 40) * 2 (OMEGA)
        // A 0.1 boost gives 412 from the unboosted 374.
        Assert.Equal(412, CPlayerInfo.CalcExp(3, 1000000, 0.1f, false));
        Assert.Equal(CPlayerInfo.CalcExp(3, 1000000, 0f, false), CPlayerInfo.CalcExp(1, 1000000, 0f, false));
        Assert.Equal(40, CPlayerInfo.CalcExp(3, 0, 0f, false));

        Info.Rank = 1; Info.Experience = 0; Info.FullVersion = 0;
        // One rank's worth plus 5 moves up one rank, keeping 5.
        CPlayerInfo.addExp(CPlayerInfo.getDeltaExp(1) + 5);
        Assert.Equal((2, 5), (Info.Rank, Info.Experience));
        CPlayerInfo.addExp(1000000);
        // A free save stops at rank 30 with experience 0, however much is added.
        Assert.Equal((30, 0), (Info.Rank, Info.Experience));
        Assert.Equal(0, CPlayerInfo.CalcExp(10, 1000000, 0f, true));

        Info.FullVersion = Info.FULL;
        CPlayerInfo.addExp(100000000);
        // Premium saves go on to rank 200.
        Assert.Equal(200, Info.Rank);
    }
}
