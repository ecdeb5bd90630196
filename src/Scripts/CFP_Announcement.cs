/*
 * Builds the news list once per session: if news has not been shown yet and a downloaded list
 * exists, it makes one row per item, sizes the scroll content to fit and marks the news as shown.
 * In every other case the panel destroys itself and asks Unity to unload unused assets.
 */
using UnityEngine;

public class CFP_Announcement : MonoBehaviour {
    public RectTransform parent;
    public GameObject rows;
	public UnityEngine.UI.Scrollbar scorll;
	// Use this for initialization
	void Start () {
        if (!CGlobalMgr.FreePlay.get().showedNews)
        {
            var news = CGlobalMgr.C4News.NewsDownloaded;
            if (news != null)
            {
                for (int i = 0; i < news.Count; i++)
                {
                    // Rows stack downward 300 units apart, so with 3 items they sit at y 0, -300
                    // and -600, and the height below becomes 900.
                    var row = GameObject.Instantiate(rows);
                    row.transform.parent = parent;
					row.transform.localPosition = new Vector3(- 540, -300 * i, -1);
                    var script = row.GetComponent<CFP_AnnouncementRow>();
                    script.img.sprite = news[i].sprite;
                    script.text.text = news[i].message;
                    script.url = news[i].url;
                }

				// An empty, non-null list still counts as shown and leaves a zero-height content
				// area.
				parent.sizeDelta = new Vector2(1083, 300 * news.Count);

                CGlobalMgr.FreePlay.get().showedNews = true;
            }
            else
            {
                Destroy(gameObject);
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
	}

}
