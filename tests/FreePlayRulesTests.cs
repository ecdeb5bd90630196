/*
 * Drives the song select scene inside the test process. Most tests restart the game at
 * FreePlaySelection with song1's map files already on disk, optionally switch the page, then
 * either call the scene's manager singleton directly or click its buttons. They check the listed
 * songs, the cached covers, the download ring's mesh, and which scene loads the debug log shows
 * being requested. Start has to run before Mgr, Click or Listed are used, because each of them
 * reads objects that the freshly loaded scene builds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The song select's rules, in this process: the sort keys, which songs a page lists, and where the buttons lead.
public class FreePlayRulesTests
{
    /// <summary>
    /// Collects the engine's log lines once Start has hooked it. Tests search it for entries such
    /// as LoadSceneAsync("Shop") to learn which scene a button asked for.
    /// </summary>
    readonly List<string> log = new List<string>();

    /// <summary>
    /// This is read again on every access rather than stored. A test that calls Start twice
    /// therefore reaches whatever instance the singleton holds after the second start.
    /// </summary>
    static CFreePlaySceneMgr Mgr { get { return CSingleton<CFreePlaySceneMgr>.Instance; } }

    /// <summary>
    /// The steps run in order. The data folder gets song1's bundles before the scene loads, and the
    /// page is set after StartAt's first frame. Then the log is hooked, and ten frames let the
    /// scene build its list for that page.
    /// </summary>
    void Start(EFreePlayPage page = EFreePlayPage.REGULAR)
    {
        InGame.StartAt("FreePlaySelection", () => FreePlayTests.Downloaded(InGame.Data, "song1"));
        CGlobalMgr.FreePlay.get().pageType = page;
        // Lines logged during StartAt's own frame come before this handler is attached, so they
        // are not collected.
        Debug.logged += (line, type) => log.Add(line);
        Engine.Frames(10);
    }

    /// <summary>
    /// Paths beginning with UILayer, such as message box buttons, are used whole; any other path is
    /// taken as relative to the FreePlaySelection root. Callers pass more frames than the default
    /// ten when a panel animates or a scene load has to show up in the log.
    /// </summary>
    static void Click(string path, int frames = 10)
    {
        Input.Click(Commands.Find(path.StartsWith("UILayer") ? path : "FreePlaySelection/" + path));
        Engine.Frames(frames);
    }

    /// <summary>
    /// Returns the song ids in the manager's list order. Most of the sort and page assertions
    /// compare against this.
    /// </summary>
    static string[] Listed() { return Mgr.m_songs.Select(s => s.id).ToArray(); }

    [Fact]
    public void EachSortKeyOrdersBothWaysAndKeepsTheSelectedSong()
    {
        Start();
        // Only the normal maps of songs 1, 2 and 4 get a score and a miss count. The expected
        // strings put song3 last in both directions: ascending SCORE reads 2 (500000), 4 (700000),
        // 1 (900000), 3, and descending reads 1, 4, 2, 3.
        CSaveFactory2.SaveData save = CGlobalMgr.SaveMgr.saveData;
        (save.Maps["_map_song1_normal"].HighScore, save.Maps["_map_song1_normal"].Miss) = (900000, 5);
        (save.Maps["_map_song2_normal"].HighScore, save.Maps["_map_song2_normal"].Miss) = (500000, 1);
        (save.Maps["_map_song4_normal"].HighScore, save.Maps["_map_song4_normal"].Miss) = (700000, 9);
        // The SCORE and MISS expectations assume those keys read the NORMAL maps filled above, so
        // the current level is set to NORMAL.
        Mgr.m_currentLeveName = EMapLevelName.NORMAL;
        // Each string is the last character of each listed id in list order, so "3124" means
        // song3, song1, song2, song4.
        var expected = new Dictionary<EFreePlaySort, string>
        {
            [EFreePlaySort.DEFAULT] = "1234", [EFreePlaySort.BPM] = "3124", [EFreePlaySort.TITLE] = "3412", [EFreePlaySort.GENRE] = "1423",
            [EFreePlaySort.LEVEL] = "4123", [EFreePlaySort.SCORE] = "2413", [EFreePlaySort.MISS] = "2143",
        };
        // Every key except SCORE and MISS is the exact reverse of its ascending string, for
        // example BPM 3124 becomes 4213. SCORE and MISS keep song3, which has no value set, at the
        // end.
        var descending = new Dictionary<EFreePlaySort, string>
        {
            [EFreePlaySort.DEFAULT] = "4321", [EFreePlaySort.BPM] = "4213", [EFreePlaySort.TITLE] = "2143", [EFreePlaySort.GENRE] = "3241",
            [EFreePlaySort.LEVEL] = "3214", [EFreePlaySort.SCORE] = "1423", [EFreePlaySort.MISS] = "4123",
        };
        foreach (var key in expected.Keys)
        {
            Mgr.SortSong(key, true);
            Assert.Equal(expected[key], string.Concat(Listed().Select(id => id.Last())));
            // Whatever position song1 lands in, it stays the selected song after every sort in
            // either direction.
            Assert.Equal("song1", Mgr.m_currentSong.id);
            Mgr.SortSong(key, false);
            Assert.Equal(descending[key], string.Concat(Listed().Select(id => id.Last())));
            Assert.Equal("song1", Mgr.m_currentSong.id);
        }
    }

    [Fact]
    public void CoversQueuedTogetherAllLoadAndAMissingCoverHoldsUpNoLaterOne()
    {
        Start();
        // The extra ninety frames give the covers the scene queued on its own time to settle
        // before the test queues its own.
        Engine.Frames(90);
        CFP_SongAssetMgr assets = Mgr._ref.songAseetMgr;
        // This song is built here and is not in the song list. Its cover is expected never to
        // arrive, and the rest of the test checks that it does not stall the covers queued after
        // it.
        assets.loadCover(new CSongList.SongData { id = "song9", Cover = new CSongList.CoverData { id = "_cover_song9" } }, null, 0);
        Engine.Frames(30);
        // Every song after the first two is queued in the same frame, so they are all waiting
        // behind the missing cover at once.
        CSongList.SongData[] later = CSongList.songList.Songs.Skip(2).ToArray();
        foreach (CSongList.SongData sd in later) assets.loadCover(sd, null, 0);
        Engine.Frames(120);
        // Contains fails with a clearer message if nothing loaded. All then requires every one to
        // be cached under a sprite named after its own cover id, so no song is left with another
        // song's cover.
        Assert.Contains(later, sd => assets.getCoverFromCache(sd, false) != null);
        Assert.All(later, sd => Assert.Equal(sd.Cover.id, assets.getCoverFromCache(sd, false).name));
    }

    [Fact]
    public void TheDownloadRingReleasesTheMeshItReplacesAsItFills()
    {
        // Started without Downloaded, so song1 still needs its download and shows the Download
        // lock.
        InGame.StartAt("FreePlaySelection");
        Engine.Frames(60);
        Click("Cover/Current/Download/Lock", 40);
        // Only two frames pass after confirming, so the ring has just begun to fill when its first
        // mesh is captured.
        Click("UILayer/Canvas/MessageBox(Clone)/Frame/Yes", 2);
        MeshFilter bar = Commands.Find("FreePlaySelection/Cover/Current/Download/Icon/Ring/Bar").GetComponent<MeshFilter>();
        Mesh first = bar.sharedMesh;
        Engine.Frames(30);
        // A destroyed Unity object compares as false. The test therefore passes only if the bar
        // still has a mesh and the mesh it started with has been destroyed.
        Assert.True(bar.sharedMesh && !first);
    }

    [Fact]
    public void PagesListTheirSongsAndLeaveOutGiftSongsNotOwned()
    {
        Start();
        Assert.Equal(new[] { "song1", "song2", "song3", "song4" }, Listed());
        // Song1 shows two maps on the regular page.
        Assert.Equal(2, Mgr.m_songs[0].Maps.Count);
        CGlobalMgr.SaveMgr.saveData.PlayerInfo.setPackageOwned("Gift1", true);
        // Re-sorting rebuilds the list, so song5 from the now-owned Gift1 package appears after
        // it.
        Mgr.SortSong(EFreePlaySort.DEFAULT, true);
        Assert.Equal(new[] { "song1", "song2", "song3", "song4", "song5" }, Listed());
        CGlobalMgr.SaveMgr.saveData.PlayerInfo.setPackageOwned("Gift1", false);
        Mgr.SortSong(EFreePlaySort.DEFAULT, true);
        // Destroy in Unity takes effect at the end of the frame, so one frame has to pass before
        // the list's child count drops back to four rows.
        Engine.Frames(1);
        Assert.Equal(4, Mgr._ref.m_songList.m_list.childCount);

        // A second Start empties the data folder and reloads the scene, so Gift1 is not owned on
        // the EXTRA page either.
        Start(EFreePlayPage.EXTRA);
        Assert.Equal(new[] { "song1", "song2", "song3", "song4" }, Listed());
        // On the EXTRA page the first song opens on its MEGA map.
        Assert.Equal(EMapLevelName.MEGA, Mgr.m_currentMap.LevelName);
    }

    [Fact]
    public void ExtraOpensAtRankTwentyAndThePackageLockOpensTheShopWithItsPackage()
    {
        Start();
        // Rank 20 is the rank that the extra page unlocks at.
        CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank = 20;
        Click("UI/Menu", 30);
        // The Extra button reloads FreePlaySelection and leaves the EXTRA page in the global free
        // play state. The 100 frames let the load appear in the log.
        Click("UI/Menu/Extra", 100);
        Assert.Contains("LoadSceneAsync(\"FreePlaySelection\")", log);
        Assert.Equal(EFreePlayPage.EXTRA, CGlobalMgr.FreePlay.get().pageType);

        Start();
        // Selects the song at index 1, which this test expects to carry a package lock.
        Mgr.setSong(1);
        Engine.Frames(5);
        Click("Cover/Current/Package/Lock", 40);
        Click("UILayer/Canvas/MessageBox(Clone)/Frame/Yes", 100);
        Assert.Contains("LoadSceneAsync(\"Shop\")", log);
        // The package lock hands the shop the package to open, which is checked after the shop
        // scene is requested.
        Assert.Equal("package_1", CGlobalMgr.Shop.get().loadPackage);
    }

    [Fact]
    public void SecondPressOfStartLoadsMapPlayerWithTheChosenMapAndMods()
    {
        Start();
        // One Level click moves song1 from its NORMAL map to HARD, which is the map id checked at
        // the end.
        Click("UI/Level", 20);
        Click("StartOverlay/Start", 90);
        // The first Start press only shows the start overlay and loads no scene.
        Assert.DoesNotContain("LoadSceneAsync(\"Loading\")", log);
        // The speed is changed between the two presses. The values MapPlayer receives therefore
        // come from the save's regular-page mods as they stand at the second press.
        CGlobalMgr.SaveMgr.saveData.GetMod(EFreePlayPage.REGULAR).speed = 1.6f;
        Click("StartOverlay/Start", 120);
        Assert.Contains("LoadSceneAsync(\"MapPlayer\")", log);
        Assert.Equal("_map_song1_hard", CGlobalMgr.MapPlayer.get().m_mapID);
        Assert.Equal(1.6f, CGlobalMgr.MapPlayer.get().m_mode.speed);
        Assert.False(CGlobalMgr.MapPlayer.get().m_mode.Mirror);
    }
}
