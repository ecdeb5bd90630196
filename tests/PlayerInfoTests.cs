/*
 * Drives song select two ways. PlayerRun starts the player as its own process on a fresh data
 * folder and returns what it printed. InGame, Commands and Debug.logged drive it in-process
 * instead. The path constants build the object paths that the typed click, tree and drag commands
 * name, and Play puts a 60-frame wait before each command list. Assertions read the printed trees,
 * the PlayerPrefs.json and save files left in the folder, or live objects and the collected log.
 * Two launches inside one PlayerRun share that folder, so the second reads what the first wrote.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The mascot, the player info with its tabs, the avatars and the code entry, played in song select; the avatars' rules in-process.
public class PlayerInfoTests
{
    const string Root = "FreePlaySelection/";
    /// <summary>
    /// Bubble sits under Root, so its tree lines also begin with the Root prefix; Box is the
    /// message box, which lives under UILayer rather than song select.
    /// </summary>
    const string Bubble = Root + "AvatorFrame/Body/Wrap/Frame/";
    const string Info = Root + "PlayerInfo/";
    const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";

    /// <summary>
    /// The leading wait 60 lets the scene settle before the first command runs; the returned string
    /// is everything the process printed, output then errors.
    /// </summary>
    static string Play(PlayerRun run, params string[] commands) { return run.PlayScene("FreePlaySelection", new[] { "wait 60" }.Concat(commands).ToArray()); }

    // The drag ends moving, so it flings the mascot: it flies down to the right and stops against the right wall, above the bottom.
    [Fact]
    public void MascotTapClosesAndOpensItsBubbleADragFlingsItToTheWallAndBothAreKept()
    {
        using (var run = new PlayerRun())
        {
            // Two taps on the mascot, each followed by a tree of the bubble, then a drag from
            // (288, 744) to (1288, 344); the title click and the 100-frame wait leave time for the
            // fling to land before the commands end.
            string o = Play(run, "click " + Root + "Avator", "wait 40", "tree " + Bubble, "click " + Root + "Avator", "wait 40", "tree " + Bubble,
                            "drag " + Root + "Avator 288 744 1288 344", "wait 30", "click " + Root + "UI/Title", "wait 100");
            Assert.Contains(Bubble + "Content/PlayerInfo", o);
            Assert.Contains(Bubble.TrimEnd('/') + " (-672, 204.4, 10)", o);
            // The pattern needs the three keys adjacent and in this order, the bubble saved closed
            // (0), X at 960 and Y made of -4 then a digit from 4 to 9, so -452.37 matches and -430
            // does not; with no match group 1 is empty and NotEmpty fails.
            string y = Regex.Match(File.ReadAllText(run.File("PlayerPrefs.json")), "\"Setting_AvatorOpen\":0,\"Setting_AvatorX\":960,\"Setting_AvatorY\":(-4[4-9][0-9.]*)").Groups[1].Value;
            Assert.NotEmpty(y);

            // A second launch on the same folder, so it starts from the position and bubble state
            // the first launch saved.
            o = Play(run, "tree " + Root + "Avator", "tree " + Bubble);
            // The saved Y is parsed with the invariant culture and printed with at most two
            // decimals, so -452.378 becomes -452.38; the assertion holds only when the tree prints
            // the restored position in that same form.
            Assert.Contains(Root + "Avator (960, " + float.Parse(y, CultureInfo.InvariantCulture).ToString("0.##", CultureInfo.InvariantCulture) + ", 0)", o);
            // No Content line anywhere in these trees, because the bubble comes back closed as it
            // was saved.
            Assert.DoesNotContain("Content", o);
        }
    }

    // A signed-in player flings the mascot: it hits the wall, and the mascot's hit reports its achievement.
    [Fact]
    public void AFlungMascotHittingTheWallReportsTheAchievement()
    {
        var log = new System.Collections.Generic.List<string>();
        InGame.StartAt("FreePlaySelection");
        Debug.logged += (line, type) => log.Add(line);
        // Signs the local user in before the drag; the achievement line is expected only for a
        // signed-in player.
        Social.localUser.Authenticate(null);
        InGame.Type("wait 60", "drag " + Root + "Avator 288 744 1288 344", "wait 30");
        // Signs out before asserting; the asserts read only the log collected so far and the
        // current tree.
        CGooglePlayGameMgr.getPlayGamesPlatform().SignOut();
        Assert.Contains("[Play Games] achievement ACHIEVEMENT_ID_PLACEHOLDER 100%", log);
        // Same wall position the first test reads from the prefs: x at 960 and y beginning with
        // -4.
        Assert.StartsWith(Root + "Avator (960, -4", Commands.Tree(Root + "Avator"));
    }

    [Fact]
    public void PlayerInfoShowsTheNumbersItsTabsSwitchAnAvatarIsEquippedAndBadCodesAnswerWithoutARequest()
    {
        using (var run = new PlayerRun())
        {
            // Enter is pressed first with an empty field, then again after ab-12 is typed in;
            // after each press the message box text is captured, and Ok closes the first box.
            string o = Play(run, "click " + Bubble + "Content/PlayerInfo", "wait 40", "tree " + Info + "Pages/Info",
                            "click " + Info + "Tabs/Character", "wait 60", "click " + Info + "Pages/Character/AvatorPage/View/AvatorButton(Clone)",
                            "wait 20", "tree " + Info + "Pages", "click " + Info + "Tabs/Code", "wait 60", "click " + Info + "Pages/Code/Enter", "wait 30",
                            "tree " + Box + "Text", "click " + Box + "Ok", "wait 30", "click " + Info + "Pages/Code/Field", "text ab-12", "wait 5",
                            "click " + Info + "Pages/Code/Enter", "wait 30", "tree " + Box + "Text", "tree " + Info + "Pages/Code");
            // Each D0 is the first digit sprite of a number: rank shows num_1, while bits and
            // total score show num_0.
            Assert.Contains(Info + "Pages/Info/Rank/D0 (300, 200, 0) [SpriteRenderer sprite=num_1]", o);
            Assert.Contains(Info + "Pages/Info/Bits/D0 (300, 300, 0) [SpriteRenderer sprite=num_0]", o);
            Assert.Contains(Info + "Pages/Info/LastSync (300, 0, 0) [TextMesh \"- - - - - - - - - -\"]", o);
            Assert.Contains(Info + "Pages/Info/TotalScore/D0 (300, -300, 0) [SpriteRenderer sprite=num_0]", o);
            Assert.Contains(Info + "Pages/Character (0, 0, 0)", o);
            // Exactly one line is the button itself; the trailing space tells it apart from the
            // lines of its children.
            Assert.Single(o.Split('\n'), l => l.StartsWith(Info + "Pages/Character/AvatorPage/View/AvatorButton(Clone) "));
            Assert.Contains("AvatorPage/Name (0, 0, 0) [Text \"Avator 1\"]", o);
            Assert.Contains("AvatorPage/SkillInfo0 (0, 0, 0) [Text \"+10%\"]", o);
            Assert.Contains(Info + "Pages/Code (0, 0, 0)", o);
            // Two lines, one from each capture of the message box text. The missing Please wait
            // shows that neither code led to a request.
            Assert.Equal(2, o.Split('\n').Count(l => l.Contains("[Text \"Incorrect code format!\"]")));
            Assert.DoesNotContain("Please wait", o);
        }
    }

    [Fact]
    public void AWellFormedCodeGoesToTheCodeServerWhichRefusesItNoBitsNoFullVersion()
    {
        using (var run = new PlayerRun())
        {
            // abc123 passes the format check, so Enter sends it. The canvas tree taken one frame
            // later catches the wait message, and the one taken 60 frames later catches the
            // refusal.
            string o = Play(run, "click " + Bubble + "Content/PlayerInfo", "wait 40", "click " + Info + "Tabs/Code", "wait 60",
                            "click " + Info + "Pages/Code/Field", "text abc123", "wait 5", "click " + Info + "Pages/Code/Enter", "wait 1",
                            "tree UILayer/Canvas", "wait 60", "tree UILayer/Canvas");
            // Splitting on the canvas line leaves the text before the first capture in trees[0],
            // the first capture in trees[1] and the second in trees[2].
            string[] trees = o.Split("UILayer/Canvas (0, 0, 0)");
            Assert.Contains("[Text \"Please wait.\"]", trees[1]);
            Assert.Contains("[Text \"Incorrect code format!\"]", trees[2]);
            Assert.DoesNotContain("LoadingBox", trees[2]);
            Assert.DoesNotContain("Exception", o);
            // Starts the game in-process before the run's save file is parsed back through
            // CSaveFactory2.
            InGame.Start();
            CSaveFactory2.PlayerInfo player = ShopTests.Saved(run).PlayerInfo;
            // Bits and the full-version flag are compared as one tuple: 0 and FREE, so the refused
            // code granted nothing.
            Assert.Equal((0, player.FREE), (player.Bits, player.FullVersion));
        }
    }

    // A paid store (this test's own switch) sells bits; the bits buy the second avatar; it is pressed on its page and played.
    [Fact]
    public void AnAvatarBoughtWithBitsIsEquippedOnItsPageAndItsSkillBoostsThePlay()
    {
        const string Shop = "Shop/ShopUI(Clone)/";
        const string Item = Shop + "Pages/ItemPage/item - <color=\"cyan\">[Character]</color> Avator 2/Item(Clone)/";
        // song1 is marked downloaded before song select starts, so a map can be started at the
        // end.
        InGame.StartAt("FreePlaySelection", () => FreePlayTests.Downloaded(InGame.Data, "song1"));
        // The paid switch is on only for the bits purchase; the finally turns it off even if a
        // step throws.
        Prime31.GoogleIAB.setTestPaid(true);
        try
        {
            InGame.Type("wait 60", "click " + Root + "UI/Menu", "wait 30", "click " + Root + "UI/Menu/Store", "wait 150",
                        "click " + Shop + "Tabs/Bit", "wait 40", "click " + Shop + "Pages/BitPage/bit - 300 Bits/Bit(Clone)/Buy/Buy", "wait 120");
        }
        finally { Prime31.GoogleIAB.setTestPaid(false); }
        // Spends the bits on Avator 2 and confirms with Yes, then goes back to song select and
        // presses the second button (#2) on the character page.
        InGame.Type("click " + Shop + "Tabs/Item", "wait 40", "click " + Item + "Buy/Buy", "wait 40", "click " + Box + "Yes",
                    "wait 90", "click " + Shop + "Back", "wait 150", "click " + Bubble + "Content/PlayerInfo", "wait 40", "click " + Info + "Tabs/Character",
                    "wait 60", "click " + Info + "Pages/Character/AvatorPage/View/AvatorButton(Clone)#2", "wait 20");
        Assert.Equal("Avator 2", Commands.Find(Info + "Pages/Character/AvatorPage/Name").GetComponent<UnityEngine.UI.Text>().text);
        // Leaves player info, then the commands from MapPlayerTests.Start begin a map; the mode's
        // multipliers are read 100 frames later.
        InGame.Type(new[] { "click " + Info + "Back" }.Concat(MapPlayerTests.Start()).Append("wait 100").ToArray());
        CMP_Mode mode = CMapPlayer.Instance.m_mode;
        Assert.Equal((0, 10, 0), (mode.ExpMultiple, mode.HpMultiple, mode.HealMultiple));
    }
}
