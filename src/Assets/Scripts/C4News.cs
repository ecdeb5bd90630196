using UnityEngine;
using System.Collections.Generic;

public class C4News : MonoBehaviour
{
    public class News
    {
        public Sprite sprite;
        public string message;
        public string url;
    }

    // The news rows once downloaded; null until then.
    public List<News> NewsDownloaded;
}
