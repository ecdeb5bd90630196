/*
 * Holds one news row's image, text and link, and opens the link on press only when url is
 * non-empty.
 */
using UnityEngine;

public class CFP_AnnouncementRow : MonoBehaviour {

    public UnityEngine.UI.Image img;
    public UnityEngine.UI.Text text;
    public string url;
    public void OnPressed()
    {
        if(!string.IsNullOrEmpty(url))
            Application.OpenURL(url);
    }
}
