using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The news: C4News downloads the news server's rows and their images; song select shows them once a session; a row opens its URL.
public class NewsTests
{
    [Fact]
    public void NewsFromTheServerShowOnceASessionAndARowOpensItsUrl()
    {
        var log = new List<string>();
        InGame.StartAt("FreePlaySelection");
        Debug.logged += (line, type) => log.Add(line);
        Engine.Frames(30);
        // Waits up to 300 frames for the download; the rows below come from this download.
        for (int i = 0; i < 300 && CGlobalMgr.C4News.NewsDownloaded == null; i++) Engine.Frames(1);
        CGlobalMgr.FreePlay.get().showedNews = false; // the direct start may have shown the scene before the news came in
        // A fresh song select in the same session shows the news.
        Reload();

        CFP_AnnouncementRow[] rows = Object.FindObjectsOfType<CFP_AnnouncementRow>();
        Assert.Equal(new[] { "Welcome to Dynamix!", "Server maintenance on Monday" }, System.Array.ConvertAll(rows, r => r.text.text));
        Assert.NotNull(rows[0].img.sprite);
        // The second row has no image.
        Assert.Null(rows[1].img.sprite);
        Input.Click(rows[0].gameObject);
        Input.Click(rows[1].gameObject);
        Engine.Frames(5);
        // Both rows are clicked but only one OpenURL is logged, so the second row opens nothing.
        Assert.Equal(new[] { "Application.OpenURL " + LocalServers.Url + "news/welcome" }, log.FindAll(l => l.StartsWith("Application.OpenURL")));

        // A further load in the same session shows no announcement.
        Reload();
        Assert.Null(Commands.Find("FreePlaySelection/Announcement"));
    }

    // Song select loaded again, as the way back from a map or the shop loads it, waiting until the loading screen has gone (not a fixed time), then the new scene's first frames.
    static void Reload()
    {
        GameObject old = Commands.Find("FreePlaySelection");
        CGlobalMgr.FreePlay.load(old, EFreePlayPage.REGULAR);
        // Waits while the scene is missing, still the old object, or under the loading screen,
        // capped at 1200 frames.
        for (int i = 0; i < 1200 && (Commands.Find("FreePlaySelection") == null || Commands.Find("FreePlaySelection") == old || CLoadScene.g_instance != null); i++) Engine.Frames(1);
        Engine.Frames(5);
    }
}
