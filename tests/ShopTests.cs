/*
 * Most tests play the shop through PlayerRun and read back the printed trees and the save file.
 * The player starts with the Shop scene argument, sometimes followed by an item id. Two tests
 * drive the shop in-process instead. Seed puts bits into the run's folder before launch, and Saved
 * parses the main save after the process ends. Buy gives the four commands of a bits purchase:
 * press Buy, wait, answer Yes, wait. The path constants and Item build the paths that the click
 * and tree commands name.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Save = CSaveFactory2.SaveData;

// The shop's jobs, played through the player started directly on the shop.
public class ShopTests
{
    const string UI = "Shop/ShopUI(Clone)/";
    const string Pages = UI + "Pages/";
    const string Package = Pages + "PackagePage/package - /";
    const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";

    /// <summary>
    /// Item names may hold rich-text tags, which stay in the path exactly as shown.
    /// </summary>
    static string Item(string name) { return Pages + "ItemPage/item - " + name + "/Item(Clone)/"; }

    // A save holding the given bits (as a store purchase record that the save's replay turns into bits).
    static void Seed(PlayerRun run, int bits)
    {
        // The bits are made in the in-process data folder, and the save is copied into the run's
        // folder so the player finds it at launch. The record this leaves counts as one in the
        // record totals below.
        InGame.Seed(bits);
        InGame.CopySave(InGame.Data, run.Data);
    }

    /// <summary>
    /// Reads only the main save file, after the run's process has ended.
    /// </summary>
    internal static Save Saved(PlayerRun run) { return new CSaveFactory2().FromString(File.ReadAllText(run.File("Save/save.save"))); }

    [Fact]
    public void OpensOnPackagesPagesSlideAndLockDuringDetailBackGoesToSongSelect()
    {
        using (var run = new PlayerRun())
        {
            // Opening Premium's detail and then pressing the Music tab is what must log Switch
            // page locked.
            string output = run.PlayScene("Shop", "wait 150", "tree " + Pages.TrimEnd('/'),
                "click " + UI + "Tabs/Item", "wait 40", "tree " + Pages + "ItemPage",
                "click " + Item("Premium") + "Detail/Detail", "click " + UI + "Tabs/Music", "wait 90",
                "click " + UI + "Tabs/Bit", "wait 40", "tree " + Pages + "BitPage", "click " + UI + "Back", "wait 150");

            Assert.Contains(Package + "Package(Clone)/NamePrice/Price (1404, 562, 1) [TextMesh \"$2.99\"]", output);
            Assert.Contains(Pages + "ItemPage (1920, 0, 0)", output);
            Assert.Contains(Item("Premium") + "Price (", output);
            Assert.Contains("Switch page locked", output);
            Assert.Contains(Pages + "BitPage/bit - 1000 Bits/Bit(Clone)/Price (", output);
            // Index 1 is the text between the first and the second BitPage row; no item row may
            // appear in it.
            Assert.DoesNotContain(Pages + "ItemPage/item", output.Split("BitPage/bit")[1]);
            Assert.Contains("LoadSceneAsync(\"FreePlaySelection\")", output);

            // The second word of the scene argument names the package or item whose detail is open
            // at launch; Premium's detail stays closed.
            output = run.PlayScene("Shop Package1", "wait 180", "tree " + Package + "Package(Clone)/DetailBack");
            Assert.Contains(Package + "Package(Clone)/DetailBack/Back", output);
            output = run.PlayScene("Shop avator2", "wait 180", "tree " + Pages + "ItemPage");
            Assert.Contains(Item("<color=\"cyan\">[Character]</color> Avator 2") + "DetailBack/Back", output);
            Assert.DoesNotContain(Item("Premium") + "DetailBack", output);
        }
    }

    [Fact]
    public void PreviewPlaysAndStopsWithTheCoverAndDetailOpensAndCloses()
    {
        using (var run = new PlayerRun())
        {
            string output = run.PlayScene("Shop", "wait 150", "click " + Package + "SongIcon(Clone)", "wait 60",
                "tree " + Package + "SongIcon(Clone)", "tree " + UI + "Cover/Current", "click " + Package + "SongIcon(Clone)", "wait 60",
                "tree " + Package + "SongIcon(Clone)", "tree " + UI + "Cover/Current",
                "click " + Package + "Package(Clone)/Detail/Detail", "wait 90", "tree " + Package + "Package(Clone)",
                "click " + Package + "Package(Clone)/DetailBack/Back", "wait 120", "tree " + Package + "Package(Clone)");

            // parts[1] holds the trees taken after the first tap and parts[2] those taken after
            // the second. The first line of parts[2] is the icon itself, which is no longer
            // playing.
            string[] parts = output.Split(Package + "SongIcon(Clone) ");
            Assert.Contains("clip=_preview_song2 playing", parts[1]);
            Assert.Contains("Cover/Current (0, 0, 0) [SpriteRenderer sprite=_cover_song2", parts[1]);
            Assert.DoesNotContain("playing", parts[2].Split('\n')[0]);
            Assert.Contains("Cover/Current (0, 0, 0) [SpriteRenderer sprite=Shop_Background", parts[2]);
            // rows[1] is the package capture taken with the detail open, and rows[2] is the one
            // taken after Back.
            string[] rows = parts[2].Split(Package + "Package(Clone) (");
            Assert.Contains("DetailBack/Back", rows[1]);
            Assert.DoesNotContain("/Detail/Detail", rows[1]);
            Assert.Contains("/Detail/Detail", rows[2]);
            Assert.DoesNotContain("DetailBack/Back", rows[2]);
        }
    }

    // A second tap before the covers' fade ends: the latest switch alone fades them, at one fade's pace.
    [Fact]
    public void ASecondTapDuringTheCoverFadeFadesTheCoversOnce()
    {
        InGame.StartAt("Shop");
        Engine.Frames(150);
        Input.Click(Commands.Find(Package + "SongIcon(Clone)"));
        // Only four frames pass between the taps, so the second tap lands inside the first fade.
        Engine.Frames(4);
        Input.Click(Commands.Find(Package + "SongIcon(Clone)"));
        // Frames run until deltaTime adds up to one second; the old cover must still be above 0.25
        // alpha by then.
        for (float time = 0; time < 1f; time += Time.deltaTime) Engine.Frames(1);
        Assert.True(Commands.Find(UI + "Cover/Old").GetComponent<SpriteRenderer>().color.a > 0.25f);
    }

    [Fact]
    public void BuyingBitsOrAPackageIsRefusedByTheStoreAndRecordsNothing()
    {
        using (var run = new PlayerRun())
        {
            // Seeded with 0 bits, the save still holds the seed's record, and Single below expects
            // it to be the only one.
            Seed(run, 0);
            string output = run.PlayScene("Shop", "wait 150", "click " + Package + "Package(Clone)/Buy/Buy", "wait 120",
                "tree UILayer/Canvas", "click " + Box + "Ok", "click " + UI + "Tabs/Bit", "wait 60",
                "click " + Pages + "BitPage/bit - 300 Bits/Bit(Clone)/Buy/Buy", "wait 120", "tree UILayer/Canvas", "click " + Box + "Ok", "wait 30");

            Assert.Contains("purchase of package_1 not paid", output);
            Assert.Contains("purchase of bits_300 not paid", output);
            // Occurrences are counted as split pieces minus one: one Purchase failed box for each
            // refused purchase.
            Assert.Equal(2, output.Split("[Text \"Purchase failed\"]").Length - 1);
            Save sd = Saved(run);
            Assert.Single(sd.PlayerInfo.PurchaseRecord.records);
            Assert.False(sd.PlayerInfo.isPackageOwned("Package1"));
        }
    }

    static string[] Buy(string item) { return new[] { "click " + Item(item) + "Buy/Buy", "wait 40", "click " + Box + "Yes", "wait 90" }; }

    [Fact]
    public void ItemsCostBitsNotEnoughRecordsNothingEnoughGivesPremiumExpTimeAndTheAvatar()
    {
        string output;
        using (var run = new PlayerRun())
        {
            // With 299 bits, Premium is refused with Not enough Bits!: Buy stays on the row, no
            // record is added and the save stays FREE.
            Seed(run, 299);
            output = run.PlayScene("Shop", new[] { "wait 150", "click " + UI + "Tabs/Item", "wait 40" }
                .Concat(Buy("Premium")).Concat(new[] { "tree UILayer/Canvas", "click " + Box + "Ok", "wait 30", "tree " + Item("Premium") + "Buy" }).ToArray());
            Assert.Contains("[Text \"Not enough Bits!\"]", output);
            Assert.Contains(Item("Premium") + "Buy/Buy (", output);
            Assert.DoesNotContain("Buy/Owned", output);
            Assert.Single(Saved(run).PlayerInfo.PurchaseRecord.records);
            Assert.Equal(Saved(run).PlayerInfo.FREE, Saved(run).PlayerInfo.FullVersion);
        }
        using (var run = new PlayerRun())
        {
            // From 1000 bits the three purchases leave 300, both on the Bits label and in the
            // save. The four records are the seed's plus one per purchase.
            Seed(run, 1000);
            output = run.PlayScene("Shop", new[] { "wait 150", "click " + UI + "Tabs/Item", "wait 40" }
                .Concat(Buy("Premium")).Concat(Buy("Double Exp")).Concat(Buy("<color=\"cyan\">[Character]</color> Avator 2"))
                .Concat(new[] { "wait 60", "tree " + UI + "Bits", "tree " + Item("Premium") + "Buy" }).ToArray());

            Assert.Contains(UI + "Bits (1500, 1000, 0) [TextMesh \"300\"]", output);
            Assert.Contains(Item("Premium") + "Buy/Owned", output);
            Save sd = Saved(run);
            Assert.Equal(300, sd.PlayerInfo.Bits);
            Assert.Equal(sd.PlayerInfo.FULL, sd.PlayerInfo.FullVersion);
            Assert.Equal(1200L, sd.PlayerInfo.DoubleExpTimeLeft);
            Assert.True(sd.PlayerInfo.isItemOwned("avator2"));
            Assert.Equal(4, sd.PlayerInfo.PurchaseRecord.records.Count);
        }
    }

    // Bought from its open detail (its preview line hidden), the avatar's row is refreshed whole.
    [Fact]
    public void AnItemBoughtFromItsOpenDetailIsRefreshedWithoutAnError()
    {
        const string avator = "<color=\"cyan\">[Character]</color> Avator 2";
        using (var run = new PlayerRun())
        {
            Seed(run, 300);
            // The shop opens with Avator 2's detail showing, and the purchase is made from there.
            string output = run.PlayScene("Shop avator2", new[] { "wait 180" }.Concat(Buy(avator)).Concat(new[] { "tree " + Item(avator) + "Buy" }).ToArray());
            Assert.Contains(Item(avator) + "Buy/Owned", output);
            Assert.DoesNotContain("NullReferenceException", output);
        }
    }

    // The music page's buy button (an event song) goes through the bits purchase like the items.
    [Fact]
    public void MusicBuyButtonGoesThroughTheBitsPurchase()
    {
        InGame.Start();
        CSongList.SongData song = CSongList.songList["song1"];
        // song1 is an event song only for this test; the finally sets it back to FREE.
        song.Type = CSongList.SongType.EVENT;
        try
        {
            SceneManager.LoadScene("Shop", LoadSceneMode.Additive);
            Engine.Frames(150);
            // Switches to the music page by setting ActivePage directly instead of clicking the
            // tab.
            CSingleton<C4_ShopUI_PageSelection>.Instance.ActivePage = C4_ShopUI_PageSelection.Page.Music;
            Engine.Frames(40);
            Input.Click(Commands.Find(Pages + "MusicPage/music - First Song/Music(Clone)/Buy/Buy"));
            Engine.Frames(4);
            // The loading box is up four frames after Buy; 60 frames later the shop's action block
            // must be released.
            Assert.NotNull(Commands.Find("UILayer/Canvas/LoadingBox(Clone)"));
            Engine.Frames(60);
            Assert.False(CSingleton<CShopSceneMgr>.Instance.m_actionBlock);
        }
        finally { song.Type = CSongList.SongType.FREE; }
    }
}
