/*
 * Shows the rank-lock badge on a song cover. The badge is visible only for FREE songs, shows the
 * required rank with its icon positioned by digit count, and its button tells the player which
 * rank unlocks the song.
 */
using UnityEngine;

public class CFP_CoverType_Rank : MonoBehaviour
{
    /// <summary>
    /// The btn.
    /// </summary>
    [SerializeField]
    private CFP_Cover_IconBtn btn;

    /// <summary>
    /// The rank.
    /// </summary>
    [SerializeField]
    private CNumberView rankNum;

    /// <summary>
    /// The rank2.
    /// </summary>
    [SerializeField]
    private Transform rankSP;

    /// <summary>
    /// The rank.
    /// </summary>
    public int rank;

    // Use this for initialization
    private void Start()
    {
        // The message reads rank at press time, so it shows the value stored by the latest
        // setSongData.
        btn.onPressed = delegate()
        {

            CUILayer.MessageBoxOK(string.Format(CMultiLangMgr.getString("_mess_unlock_by_up_rank"), rank));
                
        };
    }

    /// <summary>
    /// Sets the song data.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="data">Data.</param>
    public void setSongData(CSongList.SongType t, CSongList.SongData data)
    {
        if (t != CSongList.SongType.FREE)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        var space = "       ";
        string rankSTR = data.Rank+"";
        // Pads the text to seven characters, e.g. rank 12 becomes "12" plus five spaces; a rank
        // with more than seven digits makes Substring throw.
        rankNum.number = rankSTR + space.Substring(rankSTR.Length); 
        // Each extra digit moves the icon about 17 units left and the number to match; lengths
        // other than 1 to 3 keep the previous positions.
        switch (rankSTR.Length)
        {
            case 1:
                rankSP.localPosition = new Vector3(-23.8f, -96.1f, 0);
                rankNum.transform.localPosition = new Vector3(275.5f, -93.4f, 0);
                break;
            case 2:
                rankSP.localPosition = new Vector3(-41.0f, -96.1f, 0);
                rankNum.transform.localPosition = new Vector3(259.0f, -93.4f, 0);
                break;
            case 3:
                rankSP.localPosition = new Vector3(-58.0f, -96.1f, 0);
                rankNum.transform.localPosition = new Vector3(242.0f, -93.4f, 0);
                break;
        }

        rank = data.Rank;
    }
}
