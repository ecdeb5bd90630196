/*
 * Runs a calibration screen over a playing map. The plus and minus buttons nudge the shared
 * player's calibration offset in 0.01 steps within ±9.99, reset restores the saved value, and ok
 * saves it and reloads the map player. Perfect or good note hits move a pointer to the note's
 * height to show timing. When the animation ends, a yes/no dialog offers to save. The exited flag
 * lets only one of back, ok or the dialog trigger the reload.
 */
using UnityEngine;

public class CCalibrationScene : MonoBehaviour {
	public CMP_BGAnim anim;
	public CUI_Button plus, minus, ok, reset, back;
	public CNumberView digi, point;
	public SpriteRenderer sign;
	public Sprite plusSprite, minusSprite;
	public Transform pointer;

	GameObject Region_System;

	/// <summary>
	/// Set once a reload has started, so later presses of back or ok do nothing and onEnded skips
	/// its dialog.
	/// </summary>
	bool exited = false;

	void Awake() {
		GameObject grade = GameObject.Find("Grade");
		if (grade != null) grade.SetActive(false);
		GameObject songInfo = GameObject.Find("SongInfo");
		if (songInfo != null) songInfo.SetActive(false);
		GameObject sysBg = GameObject.Find("SysBg");
		if (sysBg != null) sysBg.SetActive(false);

		back.onPressedEvent += delegate {
			if (CSingleton<CMapPlayer>.Instance.m_isPlaying && !exited) {
				CSingleton<CMapPlayer>.Instance.m_isPlaying = false;
				CGlobalMgr.StartUp.load(GameObject.Find("MapPlayer"), null, null);
				exited = true;
			}
		};

		plus.onPressedEvent += delegate {
			CSingleton<CMapPlayer>.Instance.calibration += 0.01f;
			// The clamp keeps a single integer digit, which setNum relies on when it splits the
			// text.
			CSingleton<CMapPlayer>.Instance.calibration = Mathf.Clamp(CSingleton<CMapPlayer>.Instance.calibration, -9.99f, 9.99f);
			setNum(CSingleton<CMapPlayer>.Instance.calibration);
		};

		minus.onPressedEvent += delegate {
			CSingleton<CMapPlayer>.Instance.calibration -= 0.01f;
			CSingleton<CMapPlayer>.Instance.calibration = Mathf.Clamp(CSingleton<CMapPlayer>.Instance.calibration, -9.99f, 9.99f);
			setNum(CSingleton<CMapPlayer>.Instance.calibration);
		};

		ok.onPressedEvent += delegate {
			if (CSingleton<CMapPlayer>.Instance.m_isPlaying && !exited) {
				CSingleton<CMapPlayer>.Instance.m_isPlaying = false;
				
				CGlobalMgr.SaveMgr.saveData.Setting.Calibration = CSingleton<CMapPlayer>.Instance.calibration;
				CGlobalMgr.SaveMgr.Save();

				CGlobalMgr.StartUp.load(GameObject.Find("MapPlayer"), null, null);
				exited = true;
			}
		};

		reset.onPressedEvent += delegate {
			// Discards unsaved nudges by restoring the last saved value.
			CSingleton<CMapPlayer>.Instance.calibration = CGlobalMgr.SaveMgr.saveData.Setting.Calibration;
			setNum(CSingleton<CMapPlayer>.Instance.calibration);
		};

		anim.onPerfect += delegate(INote note) {
			pointer.localPosition = new Vector3(0, note.m_noteMovement.transform.localPosition.y, 0);
		};

		anim.onGood += delegate(INote note) {
			pointer.localPosition = new Vector3(0, note.m_noteMovement.transform.localPosition.y, 0);
		};

		anim.onEnded += delegate {
			// The value is read before the player is destroyed, so the dialog can still save it
			// afterwards.
			float cab = CSingleton<CMapPlayer>.Instance.calibration;
			Destroy(CSingleton<CMapPlayer>.Instance);

			if (exited) return;
			

			CUILayer.MessageBox(CMultiLangMgr.getString("_mess_apply_setting"), CUI_MessageBox.MB_Type.YES_NO, delegate(CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) { 
				mb.Dismiss();

				if (yes == CUI_MessageBox.MB_ActionType.YES) {
					CGlobalMgr.SaveMgr.saveData.Setting.Calibration = cab;
					CGlobalMgr.SaveMgr.Save();

					exited = true;
					CGlobalMgr.StartUp.load(GameObject.Find("MapPlayer"), null, null);
				} else if (yes == CUI_MessageBox.MB_ActionType.NO) {
					exited = true;
					CGlobalMgr.StartUp.load(GameObject.Find("MapPlayer"), null, null);
				}
			});
		};
	}

	void MapPlayerPreload() {
		Region_System = GameObject.Find("Region_System");
		if (Region_System != null) Region_System.SetActive(false);

		setNum(CSingleton<CMapPlayer>.Instance.calibration);
	}

	/// <summary>
	/// Hiding the region again every frame keeps it off even if something reactivates it.
	/// </summary>
	void Update() {
		if (Region_System != null) Region_System.SetActive(false);
	}

	/// <summary>
	/// Splits the magnitude into one integer digit and two decimals. For example, -1.234 shows the
	/// minus sprite and formats as "1.23", giving digi "1" and point "23".
	/// </summary>
	void setNum(float n) {
		if (n < 0) {
			sign.sprite = minusSprite;
		} else {
			sign.sprite = plusSprite;
		}

		string num = string.Format("{0:0.00}", Mathf.Abs(n));
		digi.number = num.Substring(0, 1);
		point.number = num.Substring(2, 2);
	}
}
