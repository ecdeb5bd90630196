/*
 * Calls CSaveMgr and CSaveFactory0, 1 and 2 in-process. The constructor runs InGame.Start before
 * each test, since xUnit makes a new instance for every test. Files are written under InGame.File.
 * Older saves are built with their own factories, and Merge is fed purchase records made by
 * InGame.Record.
 */
using System.IO;
using Xunit;
using Save = CSaveFactory2.SaveData;

// The save rules the Prepare jobs rest on: the backup, the version-0 and version-1 upgrades, the replay of purchase records.
public class SaveRulesTests
{
    public SaveRulesTests() { InGame.Start(); }

    [Fact]
    public void BackupIsReadWhenTheMainFileIsMissingAndRestoresIt()
    {
        CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank = 7;
        CGlobalMgr.SaveMgr.Save();
        // Only the backup written by Save is left, so a new manager must load rank 7 from it and
        // write the main file again.
        File.Delete(InGame.File("Save/save.save"));

        var mgr = new CSaveMgr<Save>(new CSaveFactory2());
        Assert.True(mgr.Load());
        Assert.Equal(7, mgr.saveData.PlayerInfo.Rank);
        Assert.True(File.Exists(InGame.File("Save/save.save")));
    }

    [Fact]
    public void VersionOneSaveIsReadAndComesBackAsVersionTwo()
    {
        var v1 = new CSaveFactory1();
        CSaveFactory1.SaveData old = v1.Create();
        old.PlayerInfo.Rank = 12;
        old.Maps["_map_song1_normal"].HighScore = 876543;
        string text = v1.toString(old);
        // Version-1 text carries the 001### prefix; CSaveFactory2 reads it as it stands and writes
        // it back as 002###.
        Assert.StartsWith("001###", text);

        var v2 = new CSaveFactory2();
        Save upgraded = v2.FromString(text);

        Assert.Equal(12, upgraded.PlayerInfo.Rank);
        Assert.Equal(876543, upgraded.Maps["_map_song1_normal"].HighScore);
        string again = v2.toString(upgraded);
        Assert.StartsWith("002###", again);
        Assert.Equal(12, v2.FromString(again).PlayerInfo.Rank);
    }

    [Fact]
    public void VersionZeroSaveLoadedAtLaunchKeepsItsBits()
    {
        var v0 = new CSaveFactory0();
        CSaveFactory0.SaveData old = v0.Create();
        old.PlayerInfo.Bits = 777;
        Directory.CreateDirectory(InGame.File("Save"));
        // The version-0 text becomes the main file and is loaded by the global manager, the same
        // way as at launch.
        File.WriteAllText(InGame.File("Save/save.save"), v0.toString(old));

        Assert.True(CGlobalMgr.SaveMgr.Load());
        Assert.Equal(777, CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits);
    }

    [Fact]
    public void MergeReplaysPurchaseRecordsIntoBitsFullVersionAndInventory()
    {
        var factory = new CSaveFactory2();
        Save local = factory.Create();
        InGame.Record(local, EShopType.GOOGLE_PLAY, EShopItemType.BITS, "500", 0, true, "o1");
        InGame.Record(local, EShopType.GOOGLE_PLAY, EShopItemType.BITS, "1000", 0, false, "o2");
        InGame.Record(local, EShopType.BITS, EShopItemType.PREMIUM, "premium", 300, true, "o3");
        InGame.Record(local, EShopType.GOOGLE_PLAY, EShopItemType.PACKAGE, "Package1", 0, true, "o4");
        Save other = factory.Create();
        InGame.Record(other, EShopType.BITS, EShopItemType.ITEM, "avator2", 150, true, "o5");
        // o1 is in both saves but is counted once, so the five distinct orders give five records.
        InGame.Record(other, EShopType.GOOGLE_PLAY, EShopItemType.BITS, "500", 0, true, "o1");
        // These bits are not kept. The merged bits come from the records: 500 from o1, minus 300
        // and 150, giving 50. o2, recorded with false, adds nothing.
        local.PlayerInfo.Bits = 99999;

        Save merged = factory.Merge(local, other);

        Assert.Equal(500 - 300 - 150, merged.PlayerInfo.Bits);
        Assert.Equal(merged.PlayerInfo.FULL, merged.PlayerInfo.FullVersion);
        Assert.True(merged.PlayerInfo.isPackageOwned("Package1"));
        Assert.True(merged.PlayerInfo.isItemOwned("avator2"));
        Assert.Equal(5, merged.PlayerInfo.PurchaseRecord.records.Count);
    }
}
