using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The news: C4News downloads the rows and their images; song select shows them once a session; a row opens its URL.
public class NewsTests
{
    [Fact]
    public void DownloadedNewsShowOnceASessionAndARowOpensItsUrl()
    {
        var log = new List<string>();
        InGame.StartAt("FreePlaySelection");
        Debug.logged += (line, type) => log.Add(line);
        Engine.Frames(10);
        Assert.Null(Commands.Find("FreePlaySelection/Announcement"));

        File.WriteAllBytes(InGame.File("news.png"), new byte[] { 137, 80, 78, 71 });
        File.WriteAllText(InGame.File("news.json"), "[{\"message\":\"New songs!\",\"url\":\"http://news.example/1\",\"image\":\"file://" + InGame.File("news.png") +
                          "\"},{\"message\":\"Event\",\"url\":\"\",\"image\":\"file://" + InGame.File("none.png") + "\"}]");
        CGlobalMgr.C4News.newsUrl = "file://" + InGame.File("news.json");
        CGlobalMgr.C4News.StartCoroutine("Start");
        for (int i = 0; i < 300 && CGlobalMgr.C4News.NewsDownloaded == null; i++) Engine.Frames(1);
        CGlobalMgr.FreePlay.load(Commands.Find("FreePlaySelection"), EFreePlayPage.REGULAR);
        Engine.Run(3);

        CFP_AnnouncementRow[] rows = Object.FindObjectsOfType<CFP_AnnouncementRow>();
        Assert.Equal(new[] { "New songs!", "Event" }, System.Array.ConvertAll(rows, r => r.text.text));
        Assert.NotNull(rows[0].img.sprite);
        Assert.Null(rows[1].img.sprite);
        Input.Click(rows[0].gameObject);
        Input.Click(rows[1].gameObject);
        Engine.Frames(5);
        Assert.Equal(new[] { "Application.OpenURL http://news.example/1" }, log.FindAll(l => l.StartsWith("Application.OpenURL")));

        CGlobalMgr.FreePlay.load(Commands.Find("FreePlaySelection"), EFreePlayPage.REGULAR);
        Engine.Run(3);
        Assert.Null(Commands.Find("FreePlaySelection/Announcement"));
    }
}
