/*
 * Tests the title scene in two ways. StartUpTests plays command scripts through a PlayerRun that
 * has already been through a first launch, then reads the printed output and the files the run
 * writes. StartUpRulesTests calls the downloader, the map loader, the store and the server sync
 * directly in this process, stepping frames until their coroutines finish. Because those
 * in-process tests share one global manager, their constructor renews the save before each test.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The title scene's jobs, played through the player after a first launch, and the rules they rest on.
public class StartUpTests
{
    /// <summary>
    /// Path prefix for the cloned message box on the UI canvas, whose Yes and No buttons answer its
    /// questions.
    /// </summary>
    const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";
    const string Page = "StartUpRoot/SettingPage/";

    /// <summary>
    /// Each test gets its own run that has already been through the first-launch script, so its
    /// script starts at the title; the caller disposes the run with using.
    /// </summary>
    static PlayerRun Launched()
    {
        var run = new PlayerRun();
        run.Play(PrepareTests.FirstLaunch);
        return run;
    }

    /// <summary>
    /// The run's bundle cache, one folder per bundle version, where downloaded bundles are stored
    /// under their names.
    /// </summary>
    static string Bundles(PlayerRun run) { return run.File("AssetBundles/" + LocalServers.BUNDLE_VERSION); }

    [Fact]
    public void TitlePlaysItsMusicAndEscapeAsksBeforeQuitting()
    {
        using (var run = Launched())
        {
            // The first Escape is answered No and the second Yes, and the Title is dumped after
            // each answer.
            string output = run.Play("wait 150", "tree StartUpRoot", "key Escape", "wait 40", "tree UILayer/Canvas",
                                     "click " + Box + "No", "wait 40", "tree StartUpRoot/Title", "key Escape", "wait 40",
                                     "click " + Box + "Yes", "wait 40", "tree StartUpRoot/Title");

            Assert.Contains("StartUpRoot (0, 0, 0) [AudioSource clip=bgm_title playing", output);
            Assert.Contains("[Text \"Quit?\"]", output);
            // The trailing space matches only the Title node's own line and not child paths like
            // StartUpRoot/Title/Setting, so the count is of dumps that still show the Title.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "StartUpRoot/Title ").Count);
        }
    }

    [Fact]
    public void SettingAndCreditPagesOpenFromTheTitleAndComeBack()
    {
        using (var run = Launched())
        {
            string output = run.Play("wait 150", "click StartUpRoot/Title/Setting", "wait 5", "tree StartUpRoot",
                                     "click StartUpRoot/Back", "wait 5", "click StartUpRoot/Title/Credit", "wait 5", "tree StartUpRoot",
                                     "click StartUpRoot/Back", "wait 5", "tree StartUpRoot");

            // Index 0 holds the text before the first match; each later piece starts with a state
            // name that ends at its first comma, in the order the dumps ran.
            string[] states = System.Text.RegularExpressions.Regex.Split(output, "Animator state=");
            Assert.Equal(new[] { "Setting", "Credit", "Title" }, new[] { states[1], states[2], states[3] }.Select(s => s.Split(',')[0]));
        }
    }

    [Fact]
    public void SettingsChangePrefsLanguageAndAnswerRestoreAndCalibration()
    {
        using (var run = Launched())
        {
            // BGA and Effect are each clicked once, which flips them. Language/jp relabels
            // ClearAll, which is dumped before Back. Calibrate then gets 150 frames to start
            // loading the MapPlayer scene.
            string output = run.Play("wait 150", "click StartUpRoot/Title/Setting", "wait 5",
                                     "click " + Page + "BGA", "click " + Page + "Effect",
                                     "click " + Page + "Restore", "wait 40", "tree UILayer/Canvas",
                                     "click " + Page + "Language/jp", "tree " + Page + "ClearAll/Label",
                                     "click StartUpRoot/Back", "click " + Page + "Calibrate", "wait 150");

            string prefs = File.ReadAllText(run.File("PlayerPrefs.json"));
            Assert.Contains("\"Setting_EnableBGA\":1", prefs);
            Assert.Contains("\"Setting_EnableEffect\":0", prefs);
            Assert.Contains("\"Setting_Language\":3", prefs);
            // Box(Clone) appears nowhere in the output, so Restore never shows a message box,
            // unlike Download All and Clear All.
            Assert.DoesNotContain("Box(Clone)", output);
            Assert.Contains("TextMesh \"すべてのデータを削除する\"", output);
            Assert.Contains("LoadSceneAsync(\"MapPlayer\")", output);
        }
    }

    [Fact]
    public void AutoLoginSwitchedOffStaysOffAndStartSkipsTheLogin()
    {
        using (var run = Launched())
        {
            // The first script only switches auto login off and leaves; the second Play reopens
            // the settings, so the knob shows the state that was kept.
            run.Play("wait 150", "click StartUpRoot/Title/Setting", "wait 5", "click " + Page + "GPGAutoLogin", "click StartUpRoot/Back");
            string output = run.Play("wait 150", "click StartUpRoot/Title/Setting", "wait 5", "tree " + Page + "GPGAutoLogin/Knob",
                                     "click StartUpRoot/Back", "wait 5", "click StartUpRoot/Title/Start", "wait 1500");

            // A knob x position that starts with a minus sign is taken as the off side.
            Assert.Matches(@"GPGAutoLogin/Knob \(-\d", output);
            Assert.Contains("LoadSceneAsync(\"FreePlaySelection\")", output);
            // Without c4id.json no account was made with the server, whereas a Start with login
            // writes it (see the last test).
            Assert.False(File.Exists(run.File("Servers/c4id.json")));
        }
    }

    [Fact]
    public void DownloadAllFetchesEveryBundleAndClearEmptiesTheCache()
    {
        using (var run = Launched())
        {
            // Download All asks first. 60 frames after Yes the Title shows its downloading
            // message, and 3000 more frames let the bundles finish before the canvas is dumped.
            string output = run.Play("wait 150", "click StartUpRoot/Title/Setting", "wait 5", "click " + Page + "DownloadAll",
                                     "wait 40", "click " + Box + "Yes", "wait 60", "tree StartUpRoot/Title", "wait 3000", "tree UILayer/Canvas");

            Assert.Contains("StartUpRoot/Title/Message (0, -3, 0) [TextMesh \"Downloading...\"]", output);
            Assert.Contains("[Text \"Download complete!\"]", output);
            // The bundle name is also the assert message, so a failure names the missing file.
            foreach (string b in new[] { "_map_song1_normal", "_map_song1_hard", "_map_song2_normal", "_cover_song2", "_preview_song1", "avator2" })
                Assert.True(File.Exists(Path.Combine(Bundles(run), b)), b);

            // Clear All must remove the whole AssetBundles folder, not just this version's folder,
            // for the Directory.Exists check to pass.
            output = run.Play("wait 150", "click StartUpRoot/Title/Setting", "wait 5", "click " + Page + "ClearAll",
                              "wait 40", "click " + Box + "Yes", "wait 40", "tree UILayer/Canvas");

            Assert.Contains("[Text \"Delete complete!\"]", output);
            Assert.False(Directory.Exists(run.File("AssetBundles")));
        }
    }

    [Fact]
    public void StartDownloadsWhatIsNeededSyncsWithTheServersAndGoesToSongSelect()
    {
        using (var run = Launched())
        {
            // The asserts require the first cover and first avatar bundles but no map bundle, a
            // generated username in c4id.json, and a new user record at rank 1 with no exp.
            string output = run.Play("wait 150", "click StartUpRoot/Title/Start", "wait 60", "tree StartUpRoot/Title", "wait 1500");

            Assert.Contains("StartUpRoot/Title/Message (0, -3, 0) [TextMesh \"Downloading...\"]", output);
            Assert.True(File.Exists(Path.Combine(Bundles(run), "_cover_song1")));
            Assert.True(File.Exists(Path.Combine(Bundles(run), "avator1")));
            Assert.False(File.Exists(Path.Combine(Bundles(run), "_map_song1_normal")));
            Assert.Contains("\"username\":\"gen_", File.ReadAllText(run.File("Servers/c4id.json")));
            // Takes the first file in the folder, so Start must have written at least one user
            // record.
            string user = Directory.GetFiles(run.File("Servers/dynamix"))[0];
            Assert.Contains("\"player\":{\"rank\":1,\"exp\":0", File.ReadAllText(user));
            Assert.Contains("LoadSceneAsync(\"FreePlaySelection\")", output);
        }
    }
}

// The rules under "start": the downloader's choice of bundles and the merge with the server's records.
public class StartUpRulesTests
{
    // The global manager outlives a test in this process: each test starts from a new save (no account yet).
    public StartUpRulesTests() { InGame.Start(); CGlobalMgr.SaveMgr.Renew(); }

    /// <summary>
    /// Runs a coroutine on the global manager and steps frames until Then reports that it ended; a
    /// coroutine that never ends hangs the test.
    /// </summary>
    static void Run(IEnumerator work)
    {
        bool done = false;
        CGlobalMgr.get().StartCoroutine(Then(work, () => done = true));
        while (!done) Engine.Frame();
    }

    /// <summary>
    /// Yielding the started coroutine waits for it to finish, nested yields included, before end
    /// runs.
    /// </summary>
    static IEnumerator Then(IEnumerator work, System.Action end) { yield return CGlobalMgr.get().StartCoroutine(work); end(); }

    [Fact]
    public void StartFetchesOnlyTheLevelLastChosenInFreePlay()
    {
        SceneManager.LoadScene("StartUp");
        Engine.Frame();
        // With song1 at levelCounter 1, the asserts expect the hard map only, neither song1 normal
        // nor any song2 map.
        CGlobalMgr.FreePlay.get().songID = "song1";
        CGlobalMgr.FreePlay.get().levelCounter = 1;
        bool done = false;
        // The callback only ends the frame loop; its result isn't checked.
        Object.FindObjectOfType<CStartUp_Downloader>().StartDownload(false, false, r => done = true);
        while (!done) Engine.Frame();

        string cache = InGame.File("AssetBundles/" + LocalServers.BUNDLE_VERSION + "/");
        Assert.True(File.Exists(cache + "_map_song1_hard"));
        Assert.False(File.Exists(cache + "_map_song1_normal"));
        Assert.False(File.Exists(cache + "_map_song2_normal"));
    }

    // After Clear All, a start fetches the bundles that the server's new data version lists, those the old one lacked too.
    [Fact]
    public void AfterClearingTheCacheStartFetchesTheNewDataVersionsBundles()
    {
        SceneManager.LoadScene("StartUp");
        Engine.Frame();
        var downloader = Object.FindObjectOfType<CStartUp_Downloader>();
        bool done = false;
        // The first download fills the cache from the default server before the server version
        // changes.
        downloader.StartDownload(false, false, r => done = true);
        while (!done) Engine.Frame();

        // Builds a file server whose version file names version 2 and whose manifest lists two
        // bundles, each with a file in the version folder.
        string server = InGame.File("Server2/");
        Directory.CreateDirectory(server + "2");
        File.WriteAllText(server + "version", "{\"version\":\"2\"}");
        File.WriteAllText(server + "2/manifest.json", "{\"avator1\":[],\"_cover_song1_s\":[]}");
        File.WriteAllText(server + "2/avator1", "{\"avator1\":{}}");
        File.WriteAllText(server + "2/_cover_song1_s", "{\"_cover_song1_S\":{}}");
        // The cache is cleared first; the two URL fields then point the manager at the new server
        // and its version file.
        CGlobalMgr.AssetBundleManagerUI.ClearCache();
        CGlobalMgr.AssetBundleManagerUI.andReleaseServerURL = "file://" + server;
        CGlobalMgr.AssetBundleManagerUI.andReleaseServerVersionLink = "file://" + server + "version";
        done = false;
        downloader.StartDownload(false, false, r => done = true);
        while (!done) Engine.Frame();

        // The bundle lands in a folder named after the server's version 2.
        Assert.True(File.Exists(InGame.File("AssetBundles/2/_cover_song1_s")));
    }

    // The first press starts billing (nothing owned yet); a purchase paid in the store that the game never heard of
    // (not consumed) comes back on the next press.
    [Fact]
    public void RestorePurchaseRecordsWhatTheStoreStillHolds()
    {
        SceneManager.LoadScene("StartUp");
        Engine.Frames(150);
        Input.Click(Commands.Find("StartUpRoot/Title/Setting"));
        Engine.Frames(5);
        Input.Click(Commands.Find("StartUpRoot/SettingPage/Restore"));
        Engine.Frames(10);
        // The paid flag is on only around this one purchase, so the store holds a paid sale the
        // game hasn't recorded.
        Prime31.GoogleIAB.setTestPaid(true);
        Prime31.GoogleIAB.purchaseProduct("bits_300");
        Prime31.GoogleIAB.setTestPaid(false);
        Engine.Frames(10);
        // sd is the live save, and its empty records show the game hasn't recorded the sale yet.
        Assert.Empty(sd.PlayerInfo.PurchaseRecord.records);

        Input.Click(Commands.Find("StartUpRoot/SettingPage/Restore"));
        Engine.Frames(10);
        // Reads the save file from disk, so the record and the 300 bits must have been written
        // out, not only held in memory.
        CSaveFactory2.SaveData saved = new CSaveFactory2().FromString(File.ReadAllText(InGame.File("Save/save.save")));
        Assert.Equal("bits_300", saved.PlayerInfo.PurchaseRecord.records.Single().ItemSku);
        Assert.Equal(300, saved.PlayerInfo.Bits);
    }

    // A map load runs the unload that its caller hands in, then loads the map (as calibration does from the settings).
    [Fact]
    public void MapLoadRunsTheCallersUnloadAndLoadsTheMap()
    {
        SceneManager.LoadScene("StartUp");
        Engine.Frame();
        bool unloaded = false;
        GameObject root = GameObject.Find("StartUpRoot");
        // The unload coroutine yields one frame before setting the flag. The loop below waits up
        // to 600 frames and ends early once Unity's null check shows StartUpRoot destroyed.
        CGlobalMgr.MapPlayer.load("_map_calibration", root, () => Unload(() => unloaded = true), null);
        for (int i = 0; i < 600 && root != null; i++) Engine.Frames(1);

        Assert.True(unloaded);
        Assert.Equal("_map_calibration", CGlobalMgr.MapPlayer.get().m_asset.m_mapID);
    }

    static IEnumerator Unload(System.Action done) { yield return null; done(); }

    /// <summary>
    /// Shortcut to the global save that the constructor renews before each test.
    /// </summary>
    static CSaveFactory2.SaveData sd { get { return CGlobalMgr.SaveMgr.saveData; } }

    /// <summary>
    /// Uploads player info, then records, running each to completion, and requires no error in the
    /// shared result.
    /// </summary>
    static void Sync()
    {
        var r = new CServer.Result();
        Run(CGlobalMgr.Server.UploadPlayerInfo(false, true, r));
        Run(CGlobalMgr.Server.UploadRecord(false, null, r));
        Assert.Null(r.err);
    }

    [Fact]
    public void RankAndExpOnlyGoUpAndTheServersHigherScoreIsKept()
    {
        // The first sync puts rank 5, exp 100 and a 900000 high score on the server.
        sd.PlayerInfo.Rank = 5;
        sd.PlayerInfo.Experience = 100;
        sd.Maps["_map_song1_normal"].HighScore = 900000;
        Sync();

        // The lower rank and the zero score come back as 5 and 900000. Exp 500 is higher yet ends
        // at the server's 100, so exp follows the record with the higher rank.
        sd.PlayerInfo.Rank = 3;
        sd.PlayerInfo.Experience = 500;
        sd.Maps["_map_song1_normal"].HighScore = 0;
        Sync();

        Assert.Equal(5, sd.PlayerInfo.Rank);
        Assert.Equal(100, sd.PlayerInfo.Experience);
        Assert.Equal(900000, sd.Maps["_map_song1_normal"].HighScore);

        // At equal rank the larger exp wins: 50 here against 100 on the server gives 100.
        sd.PlayerInfo.Rank = 5;
        sd.PlayerInfo.Experience = 50;
        Sync();
        Assert.Equal(100, sd.PlayerInfo.Experience);
    }
}
