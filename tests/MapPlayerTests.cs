/*
 * Plays maps in a separate player process, starting from song select. Device prepares the data
 * folder: a save built in this process by InGame.Seed and copied across, plus downloaded bundles.
 * Sorted and Start build the command scripts a player would type. LivePlayer keeps the player's
 * input open so touches can be timed against the song, by reading the time line head's position.
 * Results are read from the tree output with Number and Heads, and Saved reads back the save a run
 * wrote. Seeding and Saved both empty the in-process data folder, so a copy from it has to come
 * straight after Seed.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Playing a map, started from song select (the tutorial from the first launch, calibration from the title), driven as a player would.
public class MapPlayerTests
{
    /// <summary>
    /// The result screen object that the tests tree at the end of a play.
    /// </summary>
    const string Result = "MapPlayer/ResultScreen(Clone)";

    /// <summary>
    /// A click command prefix for the start overlay's buttons.
    /// </summary>
    const string Overlay = "click FreePlaySelection/StartOverlay/";
    /// <summary>
    /// Start turns each entry into one click on Mods/Auto, so Auto is pressed four times.
    /// </summary>
    internal static readonly string[] Auto = { "Auto", "Auto", "Auto", "Auto" };

    /// <summary>A device with the first two songs downloaded and, if asked, a save that bought Premium with bits and owns the package.</summary>
    internal static PlayerRun Device(bool premium, string package = null)
    {
        // A fresh device. On its own it has no save and no bundles.
        var run = new PlayerRun();
        if (premium)
        {
            // Seed empties InGame.Data and builds the save there. Copying it at once keeps the
            // next Seed or Saved from wiping it first.
            InGame.Seed(300, package, 0, "Premium");
            InGame.CopySave(InGame.Data, run.Data);
        }
        // Both songs are downloaded on every device, Premium or not.
        FreePlayTests.Downloaded(run.Data, "song1", "song2");
        return run;
    }

    /// <summary>What a player types on song select to sort the list by title and go to its Top or Bottom song.</summary>
    internal static string[] Sorted(string end)
    {
        // The panel is closed with Outside at the end, so the next click lands on song select
        // itself.
        return new[] { "click FreePlaySelection/UI/Sort", "wait 40", "click FreePlaySelection/SortPanel/TITLE", "wait 5",
                       "click FreePlaySelection/SortPanel/" + end, "wait 100", "click FreePlaySelection/SortPanel/Outside", "wait 60" };
    }

    /// <summary>What a player types on song select to play the song shown: Start, the mods, Start.</summary>
    internal static string[] Start(params string[] mods)
    {
        // The first Start press opens the overlay and the mods are clicked on it; the second Start
        // press plays the map.
        return new[] { "wait 60", Overlay + "Start", "wait 60" }.Concat(mods.Select(m => Overlay + "Mods/" + m)).Append(Overlay + "Start").ToArray();
    }

    // The first song's normal map played from song select, then the commands.
    static string Play(PlayerRun run, params string[] commands) { return run.PlayScene("FreePlaySelection", Start().Concat(commands).ToArray()); }

    // The number a CNumberView at that path shows (its active digits, in reading order).
    static string Number(string output, string path)
    {
        // Matches each "path/dN ... sprite=X" line and joins the sprite names in output order. A
        // score of 1000000, for example, comes out as "1000000". The capture stops at whitespace
        // or the closing bracket.
        return string.Concat(Regex.Matches(output, "^" + Regex.Escape(path) + @"/d\d+ .*?sprite=([^\s\]]+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void AutoPlayJudgesEveryNotePerfectShowsTheGradeAndSavesNoHighScore()
    {
        // Auto mode is played on a save that bought Premium.
        using (var run = Device(true))
        {
            string output;
            // The clip length of 3 seconds is what LivePlayer uses to turn the head's x into song
            // time.
            using (var live = new LivePlayer(run, "FreePlaySelection", 3))
            {
                live.Send(Start(Auto));
                live.At(1.3, "tree MapPlayer/Left", "tree MapPlayer/Right");
                // The pad hold's head is treed a second time, 0.3 seconds after the first tree of
                // the left region.
                live.At(1.6, "tree MapPlayer/Left/Pad(Clone)/PadHold(Clone)/Front");
                live.At(1.9, "tree MapPlayer/Center", "tree MapPlayer/Grade", "wait 250", "tree " + Result);
                output = live.End();
            }

            Assert.Contains("MapPlayer/Center/Piano/PianoHold(Clone)", output);
            Assert.Contains("MapPlayer/Left/Pad(Clone)/PadHold(Clone)", output);
            // the pad hold's head runs along its lane (lane 1-2) toward the hit region at the screen's edge
            var front = Regex.Matches(output, @"PadHold\(Clone\)/Front \((-?[\d.]+), (-?[\d.]+),")
                             .Select(m => (x: Coord(m.Groups[1].Value), y: Coord(m.Groups[2].Value))).ToArray();
            // Both positions of the head share one y of -216, so it moved only along x.
            Assert.Equal((-216.0, -216.0), (front[0].y, front[1].y));
            // Between the two trees, x fell by between 100 and 850.
            Assert.InRange(front[0].x - front[1].x, 100, 850);
            Assert.Contains("MapPlayer/Right/Mixer(Clone)/MixerChain(Clone)", output);
            Assert.Contains("MapPlayer/Grade/Grade1/Wrap/PERFECT (", output);
            Assert.DoesNotContain("/Wrap/MISS (", output);
            Assert.Contains(Result + "/Grade/Grade_O(Clone)", output);
            Assert.Equal("1000000", Number(output, Result + "/Score"));
            Assert.Equal("9", Number(output, Result + "/Perfect"));
            Assert.Equal("0", Number(output, Result + "/Miss"));
            Assert.Equal("9", Number(output, Result + "/Combo"));
            // The best score shown is 0 and the NewBest sprite is off. That agrees with the save
            // below, where auto play recorded no high score.
            Assert.Equal("0", Number(output, Result + "/BestScore"));
            Assert.Contains("/NewBest (0, 0, 0) [SpriteRenderer[off] sprite=NewBest", output);
            Assert.Equal(0, Saved(run).Maps["_map_song1_normal"].HighScore);
        }
    }

    /// <summary>
    /// Positions are printed with a dot, so they are parsed in the invariant culture whatever the
    /// machine's locale.
    /// </summary>
    static double Coord(string s) { return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    // The save that a run wrote, read back in this process.
    static CSaveFactory2.SaveData Saved(PlayerRun run)
    {
        // InGame.Start empties the in-process data folder before the run's save is copied in.
        InGame.Start();
        Directory.CreateDirectory(InGame.File("Save"));
        File.Copy(run.File("Save/save.save"), InGame.File("Save/save.save"), true);
        var mgr = new CSaveMgr<CSaveFactory2.SaveData>(new CSaveFactory2());
        // Load must succeed, or the returned save would not be the run's save.
        Assert.True(mgr.Load());
        return mgr.saveData;
    }

    // A finger put down, held still for that many frames and lifted.
    static string[] Frames(int count, string touch)
    {
        // Gives Began on the first frame, Stationary in between and Ended on the last, each
        // followed by one frame. With a count of 3 that is Began, Stationary, Ended. With a count
        // of 1 there is only Began, because the first test wins.
        return Enumerable.Range(0, count).SelectMany(i => new[] { touch + (i == 0 ? "Began" : i == count - 1 ? "Ended" : "Stationary"), "wait 1" }).ToArray();
    }

    // _map_song1_normal: piano normal 1.0 (lane 2-3), chain 1.5 (0.5-1.5), hold 2.0-2.4; left pad normal 1.25,
    // hold 1.75-2.2 (lane 1-2); right mixer chains 1.6 (1.5-2.5) and 2.3 (3-4). One bar a second.
    [Fact]
    public void TouchesAreJudgedCountedAndTheNewHighScoreIsSaved()
    {
        // A free device, so no earlier high score exists and this run's score counts as new.
        using (var run = Device(false))
        {
            string output;
            using (var live = new LivePlayer(run, "FreePlaySelection", 3))
            {
                live.Send(Start());
                // Each touch is sent when the song clock nears its note time, using the map
                // described above.
                live.At(0.5, "touch 1 1860 468 Began");
                live.At(1.0, "touch 0 960 120 Began");
                live.At(1.4, Frames(16, "touch 2 510 120 "));
                live.At(1.7, "touch 1 1860 684 Began");
                live.At(1.75, Frames(32, "touch 3 60 396 "));
                live.Send("wait 280", "tree " + Result);
                output = live.End();
            }

            // Of the nine notes, six are hit, whether judged perfect or good, and three are
            // missed.
            Assert.Equal(6, int.Parse(Number(output, Result + "/Perfect")) + int.Parse(Number(output, Result + "/Good")));
            Assert.Equal("3", Number(output, Result + "/Miss"));
            Assert.Contains("/NewBest (0, 0, 0) [SpriteRenderer sprite=NewBest", output);
            CSaveFactory2.SaveData save = Saved(run);
            CSaveFactory2.MapData md = save.Maps["_map_song1_normal"];
            // The saved high score equals the score the result screen showed, and the hit, miss
            // and combo counts are saved along with it.
            Assert.Equal(Number(output, Result + "/Score"), md.HighScore.ToString());
            Assert.Equal((6, 3), (md.Prefect + md.Good, md.Miss));
            Assert.Equal(int.Parse(Number(output, Result + "/Combo")), md.Combo);
            // Exp was added, or it carried the player past rank 1.
            Assert.True(save.PlayerInfo.Experience > 0 || save.PlayerInfo.Rank > 1);
        }
    }

    [Fact]
    public void LeavingTheAppMidMapPausesIt()
    {
        using (var run = Device(false))
        {
            // Home leaves the app about 200 frames into the map. The time line is treed twice, 60
            // frames apart.
            string output = Play(run, "wait 200", "home", "wait 30", "tree MapPlayer/TimeLine", "tree MapPlayer/Region_System", "wait 60", "tree MapPlayer/TimeLine");
            Assert.Contains("MapPlayer/Region_System/PauseMenu/Resume (", output);
            double[] heads = Heads(output);
            // The head did not move between the two trees, so the clock stopped while the app was
            // away.
            Assert.Equal(heads[0], heads[1]);
        }
    }

    // A free player one play short of the rank limit, in a save as the game writes it.
    [Fact]
    public void ReachingTheFreeRankLimitTheResultScreenOffersPremiumInTheShop()
    {
        const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";
        using (var run = Device(false))
        {
            // This is the total exp from rank 1 through the rank-30 step, less one point, so a
            // single play reaches the free rank cap. The Seed happens after Device, so its fresh
            // save is what gets copied.
            InGame.Seed(0, null, Enumerable.Range(1, 29).Sum(CPlayerInfo.getDeltaExp) - 1);
            InGame.CopySave(InGame.Data, run.Data);
            string output = Play(run, "wait 480", "tree " + Box + "Text", "click " + Box + "Yes", "wait 150", "tree Shop/ShopUI(Clone)/Pages/ItemPage");
            Assert.Contains("[Text \"Reached top rank in free version. Please purchase Premium to support us!\"]", output);
            Assert.Contains("ItemPage/item - Premium/Item(Clone)/DetailBack/Back", output);
            // The copied save ends at rank 30.
            Assert.Equal(30, ShopTests.Saved(run).PlayerInfo.Rank);
        }
    }

    static double[] Heads(string output)
    {
        // Only a Head line directly after a Body line counts. That picks the TimeLine trees and
        // skips the lone Head lines that LivePlayer prints while polling the clock.
        return Regex.Matches(output, @"MapPlayer/TimeLine/Body[^\n]*\nMapPlayer/TimeLine/Head \((-?[\d.]+),")
                    .Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void PauseStopsTheClockResumeGoesOnRetryReloadsTheMapAndMenuGoesToSongSelect()
    {
        const string Menu = "MapPlayer/Region_System/PauseMenu/";
        using (var run = Device(false))
        using (var live = new LivePlayer(run, "FreePlaySelection", 3))
        {
            live.Send(Start());
            // A touch at the top centre opens the pause menu. The two trees 60 frames apart must
            // show the same head, and 90 frames after Resume it must be more than 100 further on.
            live.At(0.5, "touch 0 960 1020 Began", "wait 30", "tree MapPlayer/TimeLine", "wait 60", "tree MapPlayer/TimeLine",
                    "click " + Menu + "Resume", "wait 90", "tree MapPlayer/TimeLine");
            // Retry reloads MapPlayer. The next At then waits for the new play's clock to reach
            // 0.5.
            live.At(1.2, "touch 0 960 1020 Began", "wait 30", "click " + Menu + "Retry", "wait 120");
            live.At(0.5, "touch 0 960 1020 Began", "wait 30", "click " + Menu + "Menu", "wait 100");
            string output = live.End();

            double[] heads = Heads(output);
            Assert.Equal(heads[0], heads[1]);
            Assert.True(heads[2] > heads[1] + 100, string.Join(" ", heads));
            // MapPlayer is loaded twice: by the first Start and by Retry.
            Assert.Equal(2, Regex.Matches(output, "LoadSceneAsync\\(\"MapPlayer\"\\)").Count);
            Assert.Contains("LoadSceneAsync(\"FreePlaySelection\")", output);
        }
    }

    [Fact]
    public void WithBleedMissesEndTheGameOnTheGameOverScreenWhoseMenuGoesToSongSelect()
    {
        // Bleed is a Premium mod. The package is owned, so the bottom song by title can be played.
        using (var run = Device(true, "Package1"))
        {
            string output = run.PlayScene("FreePlaySelection", new[] { "wait 60" }.Concat(Sorted("Bottom"))
                .Concat(new[] { "click FreePlaySelection/UI/Level", "wait 40" }).Concat(Start("Bleed")).Concat(new[] { "wait 450", "tree MapPlayer/GameOverScreen(Clone)",
                "click MapPlayer/GameOverScreen(Clone)/Menu", "wait 100" }).ToArray());

            // The game over is printed with clear=False.
            Assert.Contains("clear=False", output);
            Assert.Contains("MapPlayer/GameOverScreen(Clone)/Retry (", output);
            Assert.Contains("MapPlayer/GameOverScreen(Clone)/Menu (", output);
            // A game over shows no result screen.
            Assert.DoesNotContain("ResultScreen", output);
            Assert.Contains("LoadSceneAsync(\"FreePlaySelection\")", output);
        }
    }

    [Fact]
    public void TutorialEndsAtTheTitleAndCalibrationMovesByHundredthsAndSavesOnOk()
    {
        using (var run = new PlayerRun())
        {
            // The first-launch script is answered Yes instead of No, which plays the tutorial.
            string tutorial = run.Play(PrepareTests.FirstLaunch.Select(c => c.Replace("Frame/No", "Frame/Yes")).Append("wait 420").ToArray());
            // The [^$]* part matches any text without a dollar sign, newlines included, so this
            // requires StartUp to be loaded after MapPlayer.
            Assert.Matches("LoadSceneAsync\\(\"MapPlayer\"\\)[^$]*LoadSceneAsync\\(\"StartUp\"\\)", tutorial);
            Assert.DoesNotContain("ResultScreen", tutorial);

            const string Cal = "MapPlayer/BGA_Calibration(Clone)/";
            // With no arguments the player starts at its default scene.
            using (var live = new LivePlayer(run, "", 3))
            {
                live.Send("wait 150", "click StartUpRoot/Title/Setting", "wait 5", "click StartUpRoot/SettingPage/Calibrate");
                // Plus twice and Minus once makes a net step of one. The calibration is treed
                // before OK saves it.
                live.At(0.2, "click " + Cal + "Plus", "click " + Cal + "Plus", "click " + Cal + "Minus", "tree " + Cal, "click " + Cal + "OK", "wait 100");
                string output = live.End();
                // Digit and Point read "014", and with the minus sign that is the -0.14 saved
                // below.
                Assert.Equal("014", Number(output, Cal + "Digit") + Number(output, Cal + "Point"));
                Assert.Contains(Cal + "Sign (-100, 0, 0) [SpriteRenderer sprite=-]", output);
                Assert.Contains("LoadSceneAsync(\"StartUp\")", output);
            }
            Assert.Contains("\"Setting_Calibration\":-0.14", File.ReadAllText(run.File("PlayerPrefs.json")));
        }
    }
}

/// <summary>The player with its input kept open, for touches timed to the song: the song's clock is read from
/// the time line (`tree`) before each touch is sent.</summary>
public sealed class LivePlayer : System.IDisposable
{
    /// <summary>
    /// The player process. Its input stays open until End.
    /// </summary>
    readonly System.Diagnostics.Process p;
    readonly double clipLength;
    /// <summary>
    /// Standard output lines, queued for Now to consume while it polls the clock.
    /// </summary>
    readonly System.Collections.Concurrent.BlockingCollection<string> lines = new System.Collections.Concurrent.BlockingCollection<string>();
    /// <summary>
    /// Everything the player printed on both streams. It is locked because the output handlers run
    /// on other threads.
    /// </summary>
    readonly System.Text.StringBuilder output = new System.Text.StringBuilder();

    public LivePlayer(PlayerRun run, string args, double clipLength)
    {
        this.clipLength = clipLength;
        // Runs Player.dll from the test's own folder through dotnet, with every stream redirected.
        var info = new System.Diagnostics.ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Player.dll") + " " + args)
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // The player reads its data folder from this variable, so it uses the run's folder.
        info.Environment["DYNAMIX_DATA"] = run.Data;
        p = System.Diagnostics.Process.Start(info);
        // Each standard output line goes both into the full output and into the queue that Now
        // reads.
        p.OutputDataReceived += (s, e) => { if (e.Data != null) { lock (output) output.AppendLine(e.Data); lines.Add(e.Data); } };
        p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
    }

    /// <summary>
    /// Flushing makes the player receive the commands right away instead of when a buffer fills.
    /// </summary>
    public void Send(params string[] commands) { foreach (string c in commands) p.StandardInput.WriteLine(c); p.StandardInput.Flush(); }

    // The song's time (seconds) as the time line shows it now, or -1 before the song plays.
    double Now()
    {
        // GlobalMgr is treed after the head as a marker. Once its line arrives, any head line for
        // this poll has already been read.
        Send("tree MapPlayer/TimeLine/Head", "tree GlobalMgr");
        string line, head = null;
        // Take blocks until the player prints. Lines queued by earlier commands are drained here
        // as well.
        while (!(line = lines.Take()).StartsWith("GlobalMgr"))
            if (line.StartsWith("MapPlayer/TimeLine/Head")) head = line;
        if (head == null) return -1;
        double x = double.Parse(Regex.Match(head, @"\((-?[\d.]+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        // The head's x runs from -960 to 960 across the clip, so with a 3-second clip x = 0 gives
        // 1.5 seconds. An x at or below -960 counts as not playing yet.
        return x > -960 ? (x + 960) / 1920 * clipLength : -1;
    }

    /// <summary>Sends the commands when the song reaches that time (seconds).</summary>
    public void At(double time, params string[] commands)
    {
        double t;
        // Stops once the clock is within 1.5 frames at 60 per second of the target.
        while ((t = Now()) < time - 1.5 / 60)
            Send("wait " + (t < 0 ? 1 : System.Math.Max(1, (int)((time - t) * 60) - 4)));
        Send(commands);
    }

    /// <summary>Ends the input and gives what the player printed.</summary>
    public string End()
    {
        // Closing the input ends the command stream, and the player then exits.
        p.StandardInput.Close();
        Assert.True(p.WaitForExit(120000), "the player did not end");
        // The wait without a timeout also lets the asynchronous output handlers finish, so the
        // last lines are in the buffer.
        p.WaitForExit();
        lock (output) return output.ToString();
    }

    /// <summary>
    /// Kills the player if it is still running, for a test that fails before End.
    /// </summary>
    public void Dispose() { if (!p.HasExited) p.Kill(); p.Dispose(); }
}
