/*
 * Runs the first-launch old-save path and the network save against a Google Play Games folder on
 * disk. An account file names the account, and that account's folder holds one saved game per
 * device, named DNXSAVE_ followed by the device. The tests then read back the local save and the
 * saved games, or search the run's output for the load result and the scene it loads.
 */
using System.IO;
using UnityEngine;
using Xunit;
using Save = CSaveFactory2.SaveData;

// Cloud save through Google Play Games: "old save" on a first launch signs in, merges every device's saved game, writes its own.
public class CloudSaveTests
{
    [Fact]
    public void OldSaveOnFirstLaunchMergesTheOtherDevicesSavedGamesAndWritesItsOwn()
    {
        InGame.Start();
        var factory = new CSaveFactory2();
        using (var run = new PlayerRun { Device = "DEVICE-A" })
        {
            string cloud = run.File("GooglePlayGames/gtest");
            Directory.CreateDirectory(cloud);
            File.WriteAllText(run.File("GooglePlayGames/account"), "gtest");
            Save b = factory.Create();
            (b.PlayerInfo.Rank, b.Maps["_map_song1_normal"].HighScore) = (9, 900000);
            File.WriteAllText(Path.Combine(cloud, "DNXSAVE_DEVICE-B.sav"), factory.toString(b));
            Save c = factory.Create();
            (c.PlayerInfo.Rank, c.Maps["_map_song1_normal"].HighScore, c.Maps["_map_song2_normal"].HighScore) = (4, 500000, 700000);
            File.WriteAllText(Path.Combine(cloud, "DNXSAVE_DEVICE-C.sav"), factory.toString(c));

            // English is chosen, then Old save, and the last wait gives the sign-in and the merge
            // time to finish before the output is read.
            string o = run.Play("wait 5", "click Prepare/First/Language/eng", "click Prepare/First/Language/OK", "wait 70",
                                "click Prepare/First/Save/Old", "click Prepare/First/Save/OK", "wait 100");

            Assert.Contains("Load: SUCCEED", o);
            // The StartUp scene load shows that the start went on past the save step.
            Assert.Contains("LoadSceneAsync(\"StartUp\")", o);
            // Both the local save and this device's new saved game must hold the merge. B's rank 9
            // and 900000 on song1 beat C's 4 and 500000, and C's 700000 on song2 is kept although
            // B never played that map, so the higher value wins for each field.
            foreach (string file in new[] { run.File("Save/save.save"), Path.Combine(cloud, "DNXSAVE_DEVICE-A.sav") })
            {
                Save merged = factory.FromString(File.ReadAllText(file));
                Assert.Equal(9, merged.PlayerInfo.Rank);
                Assert.Equal(900000, merged.Maps["_map_song1_normal"].HighScore);
                Assert.Equal(700000, merged.Maps["_map_song2_normal"].HighScore);
            }
        }
    }

    // A saved game that another device left empty is not read as a synced save: the old-save start offers the retry.
    [Fact]
    public void OldSaveWithAnUnreadableSavedGameReportsTheLoadFailed()
    {
        InGame.Start();
        using (var run = new PlayerRun { Device = "DEVICE-A" })
        {
            string cloud = run.File("GooglePlayGames/gtest");
            Directory.CreateDirectory(cloud);
            File.WriteAllText(run.File("GooglePlayGames/account"), "gtest");
            File.WriteAllText(Path.Combine(cloud, "DNXSAVE_DEVICE-B.sav"), new CSaveFactory2().toString(new CSaveFactory2().Create()));
            // Device C's saved game is empty and cannot be read, while B's is a valid fresh save.
            File.WriteAllText(Path.Combine(cloud, "DNXSAVE_DEVICE-C.sav"), "");

            string o = run.Play("wait 5", "click Prepare/First/Language/eng", "click Prepare/First/Language/OK", "wait 70",
                                "click Prepare/First/Save/Old", "click Prepare/First/Save/OK", "wait 100", "tree UILayer");

            Assert.Contains("Load: FAIL", o);
            Assert.DoesNotContain("LoadSceneAsync(\"StartUp\")", o);
            Assert.Contains("MessageBox(Clone)/Frame/Yes", o);
        }
    }

    // A save tried while signed out (a map ends, the shop buys) is refused, and the next one after signing in is written.
    [Fact]
    public void ASaveRefusedWhileSignedOutLeavesTheNextSaveToBeWritten()
    {
        InGame.Start();
        Directory.CreateDirectory(InGame.File("GooglePlayGames"));
        File.WriteAllText(InGame.File("GooglePlayGames/account"), "gsaver");
        CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank = 6;
        // No user is signed in yet, so this write must report FAIL, and the rank 6 set above is
        // what the later write must carry.
        CGlobalMgr.NetworkSave.Save(ENetworkSource.LOCAL_OR_REMOTE, ENetworkSaveAction.WRITE, false, r => Assert.Equal(ENetworkSaveResult.FAIL, r));
        Social.localUser.Authenticate(null);
        CGlobalMgr.NetworkSave.Save(ENetworkSource.LOCAL_OR_REMOTE, ENetworkSaveAction.WRITE, false, null);
        CGooglePlayGameMgr.getPlayGamesPlatform().SignOut();

        string[] saved = Directory.GetFiles(InGame.File("GooglePlayGames/gsaver"), "DNXSAVE_*.sav");
        // There must be exactly one saved game, holding rank 6: the refused write left no file,
        // and the write after signing in left its own.
        Assert.Single(saved);
        Assert.Equal(6, new CSaveFactory2().FromString(File.ReadAllText(saved[0])).PlayerInfo.Rank);
    }
}
