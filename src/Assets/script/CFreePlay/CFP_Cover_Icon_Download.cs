/*
 * Switches a cover icon between a download prompt and a progress view, where Update eases the
 * shown percentage toward the target and drives the ring bar and the text from it.
 */
using UnityEngine;

public class CFP_Cover_Icon_Download : MonoBehaviour
{
    public GameObject download;
    public GameObject downloading;

    public TextMesh percentText;
    public CGeo2D_Cricle downloaderBar;

    float target;
    float buffer;
    

    void Update()
    {
        //visible
        if (downloading.gameObject.activeInHierarchy)
        {
            // Lerp with 10 * deltaTime closes a fixed share of the gap each frame, e.g. about 17%
            // at 60 fps, so the number eases in rather than jumping.
            buffer = Mathf.Lerp(buffer, target, 10 * Time.deltaTime);
            downloaderBar.m_fraction = buffer / 100;
            percentText.text = "" + (int)buffer + "%";
        }
    }

    public void SetView(bool showDownload, int percent, bool anim = true)
    {
        if (showDownload)
        {
            download.SetActive(true);
            downloading.SetActive(false);
            target = 0;
            buffer = 0;
        }
        else
        {
            target = percent;
            // With anim false the display jumps straight to the target; otherwise the old buffer
            // stays and Update eases from it.
            if (!anim)
                buffer = target;

            download.SetActive(false);
            downloading.SetActive(true);
            percentText.text = "" + (int)buffer + "%";
            downloaderBar.m_fraction = buffer / 100;
        }
    }
}
