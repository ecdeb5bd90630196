/*
 * Drives the song select and the result screen as a player would and checks the text that sharing
 * and Play Games leave behind. The first test steps frames with the input helpers and collects
 * every debug log line. The second feeds a command script to a device run and reads its printed
 * output. Both tests assert on exact strings, so a change to any logged or displayed wording shows
 * up here.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Sharing from the song select's share cover, its leaderboard and achievement buttons, with the player signed in to Play Games.
public class SocialTests
{
    [Fact]
    public void ShareCoverTweetsAndReportsTheAchievementLeaderboardAndAchievementsOpen()
    {
        var log = new List<string>();
        InGame.StartAt("FreePlaySelection");
        // The handler is added after the scene start, so only lines logged from here on are
        // collected, including those from authentication and every click below.
        Debug.logged += (line, type) => log.Add(line);
        Social.localUser.Authenticate(null);
        Engine.Frames(10);
        Click("FreePlaySelection/UI/SongBar/PageChanger");
        Click("FreePlaySelection/UI/SongBar/Achievement/Leaderboard");
        Click("FreePlaySelection/AvatorFrame/Body/Wrap/Frame/Content/PlayerInfo", 40);
        Click("FreePlaySelection/PlayerInfo/Pages/Info/Achievements");
        Click("FreePlaySelection/PlayerInfo/Back", 60);
        // Each pass holds the SongMove command while dragging from screen centre down to y 1000,
        // then gives 150 frames for the move to settle before the next press.
        for (int i = 0; i < 3; i++)
        {
            Input.MoveMouse(new Vector2(960, 540));
            Input.Press(Commands.Find("FreePlaySelection/SongMove"), true);
            Engine.Frames(1);
            Input.MoveMouse(new Vector2(960, 1000));
            Engine.Frames(1);
            Input.Press(Commands.Find("FreePlaySelection/SongMove"), false);
            Engine.Frames(150);
        }
        // The share lock asks first through a message box, and Yes unlocks it before the Twitter
        // button in the share dialog is clicked.
        Click("FreePlaySelection/Cover/Current/Share/Lock", 40);
        Click("UILayer/Canvas/MessageBox(Clone)/Frame/Yes", 40);
        Click("FreePlaySelection/Cover/Current/Share/Dialog/Twitter", 60);
        CGooglePlayGameMgr.getPlayGamesPlatform().SignOut();

        Assert.Contains("[Play Games] leaderboard leaderboard_song1_normal", log);
        Assert.Contains("[Play Games] achievements", log);
        Assert.Contains("Tweet: Dynamix The Mobile Rhythm Game! http://dl.game.example (local_1)", log);
        Assert.Contains("[Play Games] achievement ACHIEVEMENT_ID_PLACEHOLDER 100%", log);
    }

    /// <summary>
    /// Clicks the control found at the path, then runs frames (5 unless given) so anything the
    /// click opens has finished before the next step.
    /// </summary>
    static void Click(string path, int frames = 5)
    {
        Input.Click(Commands.Find(path));
        Engine.Frames(frames);
    }

    [Fact]
    public void ResultScreenSharesToFacebookAndTwitter()
    {
        const string Result = "MapPlayer/ResultScreen(Clone)";
        using (var run = MapPlayerTests.Device(true))
        {
            // The script auto-plays a song, waits 600 frames for the result screen, clicks each
            // share button with 90 frames between them, and dumps the result tree, where the
            // FbFinish and TwFinish children show both shares finished.
            string output = run.PlayScene("FreePlaySelection", MapPlayerTests.Start(MapPlayerTests.Auto).Concat(new[] { "wait 600",
                "click " + Result + "/Facebook", "wait 90", "click " + Result + "/Twitter", "wait 90", "tree " + Result }).ToArray());

            Assert.Contains("Facebook feed: OMEGA!!!", output);
            Assert.Contains("Tweet: OMEGA grade in First Song[NORMAL]. Score 1000000", output);
            Assert.Contains(Result + "/FbFinish (", output);
            Assert.Contains(Result + "/TwFinish (", output);
        }
    }
}
