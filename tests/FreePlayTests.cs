/*
 * Plays song select out of process on a fresh device. Each test runs a command script through
 * PlayerRun.PlayScene and searches the printed output. A tree command prints one line per object,
 * giving its path, its position in brackets and its components with their sprite, text or clip.
 * Two runs on the same PlayerRun share its data folder, so a second Play sees what the first one
 * saved. Downloaded is also called from other test classes to put map bundles in place before the
 * player starts.
 */
using System.IO;
using System.Linq;
using Xunit;

// The song select's jobs, played through the player started at FreePlaySelection on a fresh device.
public class FreePlayTests
{
    /// <summary>
    /// Every scene object path in these scripts starts with this root.
    /// </summary>
    const string Root = "FreePlaySelection/";
    /// <summary>
    /// The path of the message box frame in the UI layer, whose Text, Ok, Yes and No children the
    /// tests read and click.
    /// </summary>
    const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";
    /// <summary>
    /// A vertical drag across the SongMove area from y 540 to y 1000. The first test shows that it
    /// moves the cover to the next song.
    /// </summary>
    const string Up = "drag FreePlaySelection/SongMove 960 540 960 1000";

    /// <summary>A device that has downloaded the bundles of these songs' maps.</summary>
    internal static void Downloaded(string data, params string[] songs)
    {
        // Bundles are stored under a folder named after the bundle version, inside the device's
        // data folder.
        string dir = Path.Combine(data, "AssetBundles", LocalServers.BUNDLE_VERSION);
        Directory.CreateDirectory(dir);
        // Only the songs that are named get files: one per map, named by the map id. Each file
        // holds just "{}", and the tests need only that it exists.
        foreach (CSongList.SongData s in CSongList.songList.Songs.Where(s => songs.Contains(s.id)))
            foreach (CSongList.MapData m in s.Maps) File.WriteAllText(Path.Combine(dir, m.id), "{}");
    }

    /// <summary>
    /// The leading sixty frames let the scene settle before the first command.
    /// </summary>
    static string Play(PlayerRun run, params string[] commands) { return run.PlayScene("FreePlaySelection", new[] { "wait 60" }.Concat(commands).ToArray()); }

    [Fact]
    public void DraggingTheCoverMovesToTheNextSongAndTopAndBottomJump()
    {
        using (var run = new PlayerRun())
        {
            // The root is treed without its trailing slash, so its own line, which carries the
            // preview AudioSource, is printed.
            string o = Play(run, Up, "wait 200", "tree " + Root.TrimEnd('/'), "click " + Root + "UI/Sort", "wait 40",
                            "click " + Root + "SortPanel/Bottom", "wait 100", "tree " + Root + "UI/SongBar/NameSprite",
                            "click " + Root + "SortPanel/Top", "wait 100", "tree " + Root + "UI/SongBar/NameSprite");
            // After the upward drag, song2's preview is playing and its cover is shown.
            Assert.Contains("FreePlaySelection (0, 0, 0) [AudioSource clip=_preview_song2 playing", o);
            Assert.Contains("Cover/Current/Art (0, 0, 0) [SpriteRenderer sprite=_cover_song2]", o);
            string[] names = o.Split('\n').Where(l => l.StartsWith(Root + "UI/SongBar/NameSprite ")).ToArray();
            // The three name sprites come from the three trees in order: after the drag (song2),
            // after Bottom (song4) and after Top (song1).
            Assert.Equal(new[] { "_name_song2]", "_name_song4]", "_name_song1]" }, names.Select(l => l.Split("sprite=")[1]));
        }
    }

    [Fact]
    public void SortButtonsReorderFlipAndKeepTheSongThePanelClosesWithBackOrOutside()
    {
        using (var run = new PlayerRun())
        {
            // TITLE is clicked twice, with the list treed after each click. Then the panel is
            // closed once by Outside and, after reopening, once by SortBack.
            string o = Play(run, "click " + Root + "UI/Sort", "wait 40", "click " + Root + "SortPanel/TITLE", "wait 5", "tree " + Root + "SongList/List",
                            "click " + Root + "SortPanel/TITLE", "wait 5", "tree " + Root + "SongList/List", "click " + Root + "SortPanel/Outside",
                            "wait 60", "tree " + Root + "SortPanel", "tree " + Root + "UI/SongBar/NameSprite", "click " + Root + "UI/Sort", "wait 40",
                            "click " + Root + "SortBack", "wait 60", "tree " + Root + "SortPanel", "tree " + Root + "UI/Sort");
            // The text of each Name line sits between its first pair of double quotes, so element
            // 1 of the split is the title.
            string[] order = o.Split('\n').Where(l => l.Contains("Selector(Clone)/Name")).Select(l => l.Split('"')[1]).ToArray();
            // The first four titles are the ascending order. A second click on TITLE flips it, so
            // the next four are the same titles reversed.
            Assert.Equal(new[] { "Another Track", "Brave Beat", "First Song", "Second Song", "Second Song", "First Song", "Brave Beat", "Another Track" }, order);
            // The panel's own line would begin with "SortPanel (" if either tree after closing had
            // found it.
            Assert.DoesNotContain(Root + "SortPanel (", o);
            // The selected song is still song1 after both sorts.
            Assert.Contains("UI/SongBar/NameSprite (500, -300, 0) [SpriteRenderer sprite=_name_song1]", o);
            // The Sort button shows which key is in use.
            Assert.Contains("UI/Sort/IsTITLE", o);
        }
    }

    [Fact]
    public void LevelButtonCyclesTheMapsAndThePageChangerSwitchesToAchievements()
    {
        using (var run = new PlayerRun())
        {
            string o = Play(run, "tree " + Root + "UI/Level", "click " + Root + "UI/Level", "wait 40", "tree " + Root + "UI/SongBar", "tree " + Root + "UI/Level",
                            "click " + Root + "UI/Level", "wait 40", "tree " + Root + "UI/SongBar/LevelName", "click " + Root + "UI/SongBar/PageChanger", "tree " + Root + "UI/SongBar");
            // This digit is read before any Level click, when song1 is on its NORMAL map.
            Assert.Contains("Number/Digits/D0 (700, -104, -20) [SpriteRenderer sprite=num_3]", o);
            Assert.Contains("LevelName/Next (500, -300, 0) [SpriteRenderer sprite=level_HARD]", o);
            // These are the level numbers seen before and after the first Level click.
            Assert.Equal(new[] { "num_3]", "num_7]" }, o.Split('\n').Where(l => l.Contains("/Number/Digits/D0")).Select(l => l.Split("sprite=")[1]));
            // With no high score saved, the leading score digit shows a minus sprite.
            Assert.Contains("Score/HighScore/Digits/D6 (-280, -300, 0) [SpriteRenderer sprite=num_minus]", o);
            Assert.Contains("Score/Grade/grade_none(Clone)", o);
            // Song1 has two maps on the regular page, so the second Level click wraps back to
            // NORMAL.
            Assert.Contains("LevelName/Current (500, -300, 0) [SpriteRenderer sprite=level_NORMAL]", o);
            // The page changer swaps the song bar to its achievement counts.
            Assert.Contains(Root + "UI/SongBar/Achievement/Perfect/D0", o);
        }
    }

    [Fact]
    public void PageButtonsAnswerLocksOpenTheShopAndTitleSavesAndGoesBack()
    {
        using (var run = new PlayerRun())
        {
            string o = Play(run, "click " + Root + "UI/Menu", "wait 30", "click " + Root + "UI/Menu/Extra", "wait 40", "tree " + Box + "Text",
                            "click " + Box + "Ok", "wait 40", "click " + Root + "UI/Menu/Event", "wait 40", "tree " + Box + "Text",
                            "click " + Box + "Ok", "wait 40", "click " + Root + "UI/Menu/Store", "wait 150");
            // On a fresh save, Extra answers with a rank lock.
            Assert.Contains("[Text \"Open at Rank 20\"]", o);
            Assert.Contains("[Text \"Available on the future update.\"]", o);
            Assert.Contains("LoadSceneAsync(\"Shop\")", o);

            // The time is taken between the two runs. The Title button must rewrite the save file
            // that the first run left.
            var before = File.GetLastWriteTimeUtc(run.File("Save/save.save"));
            o = Play(run, "click " + Root + "UI/Title", "wait 150");
            Assert.Contains("LoadSceneAsync(\"StartUp\")", o);
            Assert.True(File.GetLastWriteTimeUtc(run.File("Save/save.save")) > before);
        }
    }

    [Fact]
    public void FreeVersionModsAnswerAndStayOffSpeedIsKept()
    {
        using (var run = new PlayerRun())
        {
            // Song1 is downloaded, so Start opens the overlay and does not ask for a download.
            Downloaded(run.Data, "song1");
            // Mirror is answered with a message box. Bleed is clicked with no box expected, and
            // then the speed button is dragged 200 pixels to the right.
            string o = Play(run, "click " + Root + "StartOverlay/Start", "wait 80", "click " + Root + "StartOverlay/Mods/Mirror", "wait 40",
                            "tree " + Box + "Text", "click " + Box + "Ok", "wait 40", "click " + Root + "StartOverlay/Mods/Bleed",
                            "drag " + Root + "StartOverlay/Speed/Btn 960 555 1160 555", "wait 20", "tree " + Root + "StartOverlay/Speed");
            Assert.Contains("[Text \"Effectors are only available in Premium.\"]", o);
            // The speed's ones digit shows 4.
            Assert.Contains("Speed/One (0, 0, -5000) [SpriteRenderer sprite=speed_4]", o);
            string prefs = File.ReadAllText(run.File("PlayerPrefs.json"));
            // The mod values are stored in PlayerPrefs under keys that begin with the page name,
            // so these are the regular page's values.
            Assert.Contains("\"Regularspeed\":1.4", prefs);
            // The mods stay off: Mirror was refused, and the Bleed click left no bit set.
            Assert.Contains("\"Regularbools\":0", prefs);
        }
    }

    [Fact]
    public void ASongToDownloadDownloadsWithTheRingAndBecomesPlayable()
    {
        using (var run = new PlayerRun())
        {
            // The ring is treed one frame after Yes, while the download is still in progress.
            string o = Play(run, "click " + Root + "Cover/Current/Download/Lock", "wait 40", "click " + Box + "Yes", "wait 1",
                            "tree " + Root + "Cover/Current/Download/Icon/Ring", "wait 120", "tree " + Root + "Cover/Current",
                            "click " + Root + "StartOverlay/Start", "wait 80", "click " + Root + "StartOverlay/Start", "wait 100");
            // The ring's percentage is a whole number followed by a percent sign.
            Assert.Matches("Ring/Percent \\(.*\\[TextMesh \"\\d+%\"\\]", o);
            Assert.DoesNotContain(Root + "Cover/Current/Download (", o);
            // Every map of song1 lands in the bundle folder "1".
            Assert.All(new[] { "normal", "hard", "mega" }, l => Assert.True(File.Exists(run.File("AssetBundles/1/_map_song1_" + l))));
            Assert.Contains("LoadSceneAsync(\"MapPlayer\")", o);
            // No exception is printed anywhere in the run, including the second Start press that
            // loads MapPlayer.
            Assert.DoesNotContain("Exception", o);
        }
    }

    [Fact]
    public void LockedSongsSayTheRankOfferTheShopAndUnlockByShare()
    {
        using (var run = new PlayerRun())
        {
            // Each Up moves on by one song, so the package, rank and share locks are met on three
            // successive songs.
            string o = Play(run, Up, "wait 150", "click " + Root + "Cover/Current/Package/Lock", "wait 40", "tree " + Box + "Text",
                            "click " + Box + "No", "wait 40", Up, "wait 150", "click " + Root + "Cover/Current/Rank/Lock", "wait 40", "tree " + Box + "Text",
                            "click " + Box + "Ok", "wait 40", Up, "wait 150", "click " + Root + "Cover/Current/Share/Lock", "wait 40",
                            "click " + Box + "Yes", "wait 40", "click " + Root + "Cover/Current/Share/Dialog/Facebook", "wait 60", "tree " + Box + "Text");
            Assert.Contains("[Text \"Go to store?\"]", o);
            Assert.Contains("[Text \"Unlock by Rank 5\"]", o);
            Assert.Contains("Facebook feed: Dynamix", o);
            Assert.Contains("[Text \"Post success!\"]", o);

            // A second run on the same data folder goes to the bottom song in default order, which
            // is the song whose share lock was used.
            o = Play(run, "click " + Root + "UI/Sort", "wait 40", "click " + Root + "SortPanel/Bottom", "wait 150", "tree " + Root + "Cover/Current");
            // The share unlock was saved, so that song now shows only its download lock.
            Assert.Contains("Cover/Current/Download/Lock", o);
            Assert.DoesNotContain("Cover/Current/Share", o);
        }
    }
}
