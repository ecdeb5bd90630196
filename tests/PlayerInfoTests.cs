using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The mascot, the player info with its tabs, the avatars and the code entry, played in song select; the avatars' rules in-process.
public class PlayerInfoTests
{
    const string Root = "FreePlaySelection/";
    const string Bubble = Root + "AvatorFrame/Body/Wrap/Frame/";
    const string Info = Root + "PlayerInfo/";
    const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";

    static string Play(PlayerRun run, params string[] commands) { return run.PlayScene("FreePlaySelection", new[] { "wait 60" }.Concat(commands).ToArray()); }

    [Fact]
    public void MascotTapClosesAndOpensItsBubbleADragMovesItAndBothAreKept()
    {
        using (var run = new PlayerRun())
        {
            string o = Play(run, "click " + Root + "Avator", "wait 40", "tree " + Bubble, "click " + Root + "Avator", "wait 40", "tree " + Bubble,
                            "drag " + Root + "Avator 288 744 1288 344", "wait 30", "click " + Root + "UI/Title", "wait 100");
            Assert.Contains(Bubble + "Content/PlayerInfo", o);
            Assert.Contains(Bubble.TrimEnd('/') + " (-672, 204.4, 10)", o);
            Assert.Contains("\"Setting_AvatorOpen\":0,\"Setting_AvatorX\":328,\"Setting_AvatorY\":-196", File.ReadAllText(run.File("PlayerPrefs.json")));

            o = Play(run, "tree " + Root + "Avator", "tree " + Bubble);
            Assert.Contains(Root + "Avator (328, -196, 0)", o);
            Assert.DoesNotContain("Content", o);
        }
    }

    [Fact]
    public void PlayerInfoShowsTheNumbersItsTabsSwitchAnAvatarIsEquippedAndBadCodesAnswerWithoutARequest()
    {
        using (var run = new PlayerRun())
        {
            string o = Play(run, "click " + Bubble + "Content/PlayerInfo", "wait 40", "tree " + Info + "Pages/Info",
                            "click " + Info + "Tabs/Character", "wait 60", "click " + Info + "Pages/Character/AvatorPage/View/AvatorButton(Clone)",
                            "wait 20", "tree " + Info + "Pages", "click " + Info + "Tabs/Code", "wait 60", "click " + Info + "Pages/Code/Enter", "wait 30",
                            "tree " + Box + "Text", "click " + Box + "Ok", "wait 30", "click " + Info + "Pages/Code/Field", "text ab-12", "wait 5",
                            "click " + Info + "Pages/Code/Enter", "wait 30", "tree " + Box + "Text", "tree " + Info + "Pages/Code");
            Assert.Contains(Info + "Pages/Info/Rank/D0 (300, 200, 0) [SpriteRenderer sprite=num_1]", o);
            Assert.Contains(Info + "Pages/Info/Bits/D0 (300, 300, 0) [SpriteRenderer sprite=num_0]", o);
            Assert.Contains(Info + "Pages/Info/LastSync (300, 0, 0) [TextMesh \"- - - - - - - - - -\"]", o);
            Assert.Contains(Info + "Pages/Info/TotalScore/D0 (300, -300, 0) [SpriteRenderer sprite=num_0]", o);
            Assert.Contains(Info + "Pages/Character (0, 0, 0)", o);
            Assert.Single(o.Split('\n'), l => l.StartsWith(Info + "Pages/Character/AvatorPage/View/AvatorButton(Clone) "));
            Assert.Contains("AvatorPage/Name (0, 0, 0) [Text \"Avator 1\"]", o);
            Assert.Contains("AvatorPage/SkillInfo0 (0, 0, 0) [Text \"+10%\"]", o);
            Assert.Contains(Info + "Pages/Code (0, 0, 0)", o);
            Assert.Equal(2, o.Split('\n').Count(l => l.Contains("[Text \"Incorrect code format!\"]")));
            Assert.DoesNotContain("Please wait", o);
        }
    }

    [Fact]
    public void AWellFormedCodeGoesToTheCodeServerWhichRefusesItNoBitsNoFullVersion()
    {
        using (var run = new PlayerRun())
        {
            string o = Play(run, "click " + Bubble + "Content/PlayerInfo", "wait 40", "click " + Info + "Tabs/Code", "wait 60",
                            "click " + Info + "Pages/Code/Field", "text abc123", "wait 5", "click " + Info + "Pages/Code/Enter", "wait 1",
                            "tree UILayer/Canvas", "wait 60", "tree UILayer/Canvas");
            string[] trees = o.Split("UILayer/Canvas (0, 0, 0)");
            Assert.Contains("[Text \"Please wait.\"]", trees[1]);
            Assert.Contains("[Text \"Incorrect code format!\"]", trees[2]);
            Assert.DoesNotContain("LoadingBox", trees[2]);
            Assert.DoesNotContain("Exception", o);
            InGame.Start();
            CSaveFactory2.PlayerInfo player = ShopTests.Saved(run).PlayerInfo;
            Assert.Equal((0, player.FREE), (player.Bits, player.FullVersion));
        }
    }

    [Fact]
    public void AnAvatarBoughtIsListedAndEquippedAndItsSkillsBoostTheNextMap()
    {
        InGame.StartAt("FreePlaySelection", () => FreePlayTests.Downloaded(InGame.Data, "song2"));
        Engine.Frames(10);
        CSaveFactory2.PlayerInfo player = CGlobalMgr.SaveMgr.saveData.PlayerInfo;
        Assert.Equal("avator1", player.AvatorID);
        player.setItemOwned("avator2", true);
        Input.Click(Commands.Find(Bubble + "Content/PlayerInfo"));
        Engine.Frames(40);
        CFP_Avator_Btn[] buttons = Object.FindObjectsOfType<CFP_Avator_Btn>();
        Assert.Equal(2, buttons.Length);
        buttons.Single(b => b.info.id == "avator2").Pressed();
        Engine.Frames(2);
        Assert.Equal("avator2", player.AvatorID);
        Assert.Equal("Avator 2", Commands.Find(Info + "Pages/Character/AvatorPage/Name").GetComponent<UnityEngine.UI.Text>().text);

        CGlobalMgr.MapPlayer.load("_map_song2_normal", null, null, null);
        CMP_Mode mode = CGlobalMgr.MapPlayer.get().m_mode;
        Assert.Equal((20, 10, 0), (mode.ExpMultiple, mode.HpMultiple, mode.HealMultiple));
        CGlobalMgr.MapPlayer.load("_map_song1_normal", null, null, null);
        Assert.Equal(0, mode.ExpMultiple);
    }
}
