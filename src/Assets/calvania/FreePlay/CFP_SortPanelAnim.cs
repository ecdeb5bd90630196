/*
 * Plays the panel's open and close timeline. Setting animateSpeed to 1 or -1 runs it forward or
 * backward. The base panel slides in from x=100 and fades in, then each sort button slides
 * up-right into its slot and fades in, each one a little after the last. Near the end of the
 * reverse run, it hides the panel and lets the song list disappear again.
 */
using UnityEngine;

public class CFP_SortPanelAnim : CAnim {

    [Space(10)]
    public SpriteRenderer basePanel;
    public Transform basePanelTrs;
    public CFP_SongList songlist;
    public CFP_SortPanel sortPanel;
    public CFP_SongMove_Float songmove;

    float heightOffset = -80f;
    float widthOffset = -19.114391f;

    // Use this for initialization
    void Start () {
        timer = 0f;
        basePanelTrs.localPosition = new Vector3(100,0,0);
        basePanel.color = new Color(1, 1, 1, 0);
        for (int i = 0; i < sortPanel.sortBtns.Length; i++)
        {
            // Before the first frame, each button is parked 12 slot-steps down-left of its own
            // slot. For i=0 that puts it at (-229.37, -960, -2).
            int offset = i + 12;
            sortPanel.sortBtns[i].transform.localPosition = new Vector3(offset * widthOffset, offset * heightOffset, -2f);
        }
        // The selector starts on the first button's starting spot.
        sortPanel.selector.transform.localPosition = sortPanel.sortBtns[0].transform.localPosition;

        // The length is set so the timeline ends exactly when the last button finishes. With 5
        // buttons it is 0.6+4*0.04 = 0.76, which matches the end of button 4's window.
        length = 0.6f + (sortPanel.sortBtns.Length-1) * 0.04f;
    }
	
	// Update is called once per frame
	void Update () {
        AnimUpdate();
	}

    public override void Animate()
    {
        if (over(0.01f))
        {
            songlist.setVisible(true,true,true);
        }

        // This fires when the timeline runs back below 0.01 after SetVisible(false). It is what
        // finally deactivates the panel.
        if (under(0.01f))
        {
            sortPanel.OnSetVisible(false);
            songmove.m_songListDisappearWhenStationary = true;
        }

        if (under(0.4f))
        {
            songlist.setVisible(false,true,true);
        }

        if (inside(0f,0.5f))
        {
            basePanelTrs.localPosition = Vector3.Lerp(new Vector3(100, 0, 0), Vector3.zero,sm_t);
        }

        if (inside(0.2f, 0.5f))
        {
            basePanel.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, t);
        }

        for (int i = 0; i < sortPanel.sortBtns.Length; i++)
        {
            // Each button's window starts 0.02 later and ends 0.04 later than the one before. For
            // i=2 it slides from 0.34 to 0.68, moving from 12 steps out to its slot at (-38.23,
            // -160). It fades in from 0.44 to 0.68.
            if (inside(0.3f+i*.02f,0.6f+i*0.04f))
            {
                int offset = i + 10;
                sortPanel.sortBtns[i].transform.localPosition = Vector3.Lerp(new Vector3(offset * widthOffset, offset * heightOffset, -2f),new Vector3(i * widthOffset, i * heightOffset, -2f), qu_t);
            }

            if (inside(0.4f + i * .02f, 0.6f + i * 0.04f))
            {
                sortPanel.sortBtns[i].button.sp.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, sm_t);
            }
        }
    }
}
