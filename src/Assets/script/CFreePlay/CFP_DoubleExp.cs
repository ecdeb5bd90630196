/*
 * Shows the remaining double-experience time as hh:mm:ss in three number views once the free-play
 * scene setup has ended, sliding the panel in while time remains and sliding it out and
 * deactivating it when none is left.
 */
using UnityEngine;

public class CFP_DoubleExp : MonoBehaviour
{
    [SerializeField]
    private Transform myTran;
	[SerializeField]
	private CNumberView s;
	[SerializeField]
	private CNumberView m;
	[SerializeField]
	private CNumberView h;

    void Start()
    {

    }

    void FreePlayLoadEnded()
    {

    }

    void Update()
    {
		if (CSingleton<CFreePlaySceneMgr>.Instance.m_setupEnd)
		{
			if (Time.frameCount % 5 == 0)
			{ //低頻更新
				if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.DoubleExpTimeLeft > 0)
				{
					CPlayerInfo.checkDoubleExp();
					long sec = CGlobalMgr.SaveMgr.saveData.PlayerInfo.DoubleExpTimeLeft;
					
					// E.g. 3725 s gives _s 5, then 62 gives _m 2, then _h 1: "01", "02", "05";
					// hours do not wrap, so 100 h or more shows three digits.
					int _s = (int)(sec % 60);
					sec = (sec - _s) / 60;
					int _m = (int)(sec % 60);
					sec = (sec - _m) / 60;
					int _h = (int)sec;

					s.number = string.Format("{0:00}",_s);
					m.number = string.Format("{0:00}",_m);
					h.number = string.Format("{0:00}",_h);
				}
			}

			//MoveOut..
			if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.DoubleExpTimeLeft > 0)
			{
				myTran.localPosition = Vector3.Lerp(myTran.localPosition, new Vector3(-960, 280, -1800), 5f * Time.deltaTime);
			}
			else
			{
				myTran.localPosition = Vector3.Lerp(myTran.localPosition, new Vector3(-1500, 280, -1800), 5f * Time.deltaTime);

				// Lerp only approaches the target, so this waits until x is close enough to -1500
				// before hiding the panel, which also stops Update.
				if (Mathf.Approximately(myTran.localPosition.x, -1500f))
				{
					gameObject.SetActive(false);
				}
			}
		}
    }
}
