/*
 * Shows download progress by scaling bar's x, clamped to 0..1.
 */
using UnityEngine;

public class CStartUp_DownloadBar : MonoBehaviour
{
    public Transform bar;

    public void setProgress(float progress)
    {
        bar.localScale = new Vector3(Mathf.Clamp01(progress), 1f, 1f);
    }
}
