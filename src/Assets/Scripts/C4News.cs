using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

// The news, downloaded once at start from the news server: a JSON list of rows (message, url, image), each row's
// image fetched in turn. NewsDownloaded stays null until all are in, or when the server cannot be reached.
public class C4News : MonoBehaviour
{
    public class News
    {
        public Sprite sprite;
        public string message;
        public string url;
    }

    public string newsUrl;

    // The news rows once downloaded; null until then.
    public List<News> NewsDownloaded;

    IEnumerator Start()
    {
        if (string.IsNullOrEmpty(newsUrl))
            yield break;
        WWW www = new WWW(newsUrl);
        yield return www;
        List<object> rows = string.IsNullOrEmpty(www.error) ? Json.Deserialize(www.text) as List<object> : null;
        if (rows == null)
            yield break;
        List<News> news = new List<News>();
        foreach (object o in rows)
        {
            Dictionary<string, object> row = (Dictionary<string, object>)o;
            News n = new News();
            n.message = row["message"].ToString();
            n.url = row["url"].ToString();
            WWW image = new WWW(row["image"].ToString());
            yield return image;
            Texture2D tex = new Texture2D(2, 2);
            if (string.IsNullOrEmpty(image.error) && tex.LoadImage(image.bytes))
                n.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            news.Add(n);
        }
        NewsDownloaded = news;
    }
}
