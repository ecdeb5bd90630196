/*
 * Drives the result screen shown after a song, reading the finished run from the CMapPlayer
 * singleton. The preload coroutine loads the avatar, fills the count-up number views, marks the
 * active play modes and wires the share buttons, and startPlay then runs the screen's animation
 * and sound. SetNewScore, PlayGrade, showNewCombo and showNewBest are separate public reveal
 * steps. SetNewScore must run before showNewBest, because the best-score view continues from the
 * old best that SetNewScore sets. The cloud, ranking, Facebook and Twitter uploads each show a
 * loading object and, in their callback, switch to a success or retry state, but only while the
 * page is still the map player.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Derives from CSingleton, so other code reaches it as
/// CSingleton&lt;CMP_ResultScreen&gt;.Instance, the same pattern this code uses for CMapPlayer.
/// </summary>
public class CMP_ResultScreen : CSingleton<CMP_ResultScreen> {
	public CUI_Button retryBtn;
	public GameObject noretryBtn;
	public CUI_Button menuBtn;

	public TextMesh textView;

	public GameObject m_fullCombo;

	/// <summary>
	/// preload sets each view's To value from the finished run, while m_bestScore is driven only by
	/// SetNewScore and showNewBest.
	/// </summary>
	public CNumberViewRoll m_combo, m_perfectNumber, m_goodNumber, m_missNumber, m_score, m_bestScore;

	public GameObject newCombo, newBest;

	[SerializeField]
	private SpriteRenderer m_songName;

	[SerializeField]
	private Transform gradeParent;

	[SerializeField]
	private GameObject[] gradeGO;

	[SerializeField]
	private CMPRS_NameBar nameBar;

	[SerializeField]
	private SpriteRenderer m_background;

	[SerializeField]
	private Transform avatorTrs;

	public CMPRS_ExpBar m_expBar;

	public Sprite modeRed;
	public Sprite modeBlue;
	/// <summary>
	/// modes, modeCaption and modesFlick are parallel by slot: 0 auto, 1 narrow, 2 mirror, 3 bleed,
	/// 4 accel. modesFlick also needs slots 5 to 7, which preload always hides.
	/// </summary>
	public SpriteRenderer[] modes;
	public GameObject[] modesFlick;
    public SpriteRenderer[] modeCaption;

	/// <summary>
	/// Auto captions are 0 left, 1 right, 2 left+right, 3 all three. Narrow captions are 0 for 75,
	/// 1 for 50, 2 for 25. Accel captions are 0 for Accel 1 and 1 for Accel 2.
	/// </summary>
	public Sprite[] modeAutoSprite;
    public Sprite modeMirrorSprite;
    public Sprite modeBleedSprite;
	public Sprite[] modeNarrowSprite;
	public Sprite[] modeAccelSprite;

    public CUI_Button fbBtn;
	public GameObject fbLoading;
	public GameObject fbFinish;

	public CUI_Button twBtn;
	public GameObject twLoading;
	public GameObject twFinish;

	public GameObject cloudLoading;
	public GameObject cloudSucced;
	public CUI_Button cloudFailed;

	public GameObject rankingLoading;
	public GameObject rankingSucced;
	public CUI_Button rankingFailed;

	/// <summary>
	/// Created in preload, so PlayGrade and playGradeWait depend on preload having reached that
	/// step.
	/// </summary>
	private GameObject grade = null;

	private void Start() {
		menuBtn.onPressedEvent += () => {
			// Both buttons are disabled before the page load starts, so neither can trigger a
			// second load.
			menuBtn.setEnable(false);
			retryBtn.setEnable(false);

			CGlobalMgr.FreePlay.load(CSingleton<CMapPlayer>.InstanceGameObject, CGlobalMgr.FreePlay.get().pageType, null, true, CSingleton<CMapPlayer>.Instance.m_cover);
		};

		retryBtn.onPressedEvent += () => {
			menuBtn.setEnable(false);
			retryBtn.setEnable(false);

			CGlobalMgr.MapPlayer.load(CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID, CSingleton<CMapPlayer>.InstanceGameObject, null, CSingleton<CMapPlayer>.Instance.m_cover);
		};

		cloudFailed.onPressedEvent += delegate {
			// The retry button is re-enabled but hidden, and cloudUpload shows it again only if
			// this attempt fails too.
			cloudFailed.setEnable(true);
			cloudFailed.gameObject.SetActive(false);

			cloudUpload();
		};

		rankingFailed.onPressedEvent += delegate {
			rankingFailed.setEnable(true);
			rankingFailed.gameObject.SetActive(false);

			rankingUpload();
		};
	}

	public IEnumerator preload() {
		// Shows either the working retry button or the noretryBtn placeholder, never both.
		if (CSingleton<CMapPlayer>.Instance.m_mode.canRetry) {
			retryBtn.gameObject.SetActive(true);
			noretryBtn.SetActive(false);
		} else {
			retryBtn.gameObject.SetActive(false);
			noretryBtn.SetActive(true);
		}

		CAvatorList.AvatorInfo avatorInfo = CAvatorList.g_avatorList[CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID];
		// If the saved avatar ID looks up to null, the first avatar in the list is used instead.
		if(avatorInfo == null){
			avatorInfo = CAvatorList.g_avatorList.avators[0];
		}
		CLoadPkgMgr.CLoadPkgAsynOp<GameObject> avatorLoadObj = new CLoadPkgMgr.CLoadPkgAsynOp<GameObject>();
		// Waits for the asynchronous package load to finish, because the next line instantiates
		// avatorLoadObj.obj.
		yield return StartCoroutine(avatorLoadObj.getAsyn(avatorInfo.prefabId));
		GameObject go = Instantiate(avatorLoadObj.obj) as GameObject;
		// Setting parent makes Unity adjust local scale to keep world scale, so the prefab's own
		// local scale is saved first and restored after reparenting.
		Vector3 sc = go.transform.localScale;
		go.transform.parent = avatorTrs;
		go.transform.localScale = sc;
		go.transform.localPosition = Vector3.zero;

		CSongList.SongData sd = CSingleton<CMapPlayer>.Instance.m_mapAsset.songData;
		// Uses the song-name sprite when the asset has one, otherwise writes the plain name into
		// textView, and shows only one of the two.
		if (sd.Asset.m_songNameSprite != null) {
			m_songName.sprite = sd.Asset.m_songNameSprite;
			textView.gameObject.SetActive(false);
			m_songName.gameObject.SetActive(true);
		} else {
			textView.text = sd.Name;
			textView.gameObject.SetActive(true);
			m_songName.gameObject.SetActive(false);
		}
        nameBar.SetLevel(sd[CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID].LevelName);

		if (CSingleton<CMapPlayer>.Instance.m_cover != null) {
			m_background.sprite = CSingleton<CMapPlayer>.Instance.m_cover;
			// The cover is applied with alpha 0, so it starts invisible.
			m_background.color = new Color(1, 1, 1, 0);
		}

		yield return new WaitForSeconds(0.1f);

		int score = CSingleton<CMapPlayer>.Instance.m_score;
		// The grade object is parked far off at 10000 until playGradeWait moves it to the origin
		// one frame after its animation starts.
		grade = Instantiate(gradeGO[(int)CGameSetting.getGrade(score)]) as GameObject;
		grade.transform.parent = gradeParent;
		grade.transform.localPosition = new Vector3(10000, 10000, 10000);

		m_perfectNumber.To = CSingleton<CMapPlayer>.Instance.m_num_Perfect;
		m_goodNumber.To = CSingleton<CMapPlayer>.Instance.m_num_Good;
		// Misses are derived from the total rather than counted, for example 500 notes with 430
		// perfect and 50 good gives 20 misses.
		m_missNumber.To = CMapPlayer.TOTAL_NOTES - CSingleton<CMapPlayer>.Instance.m_num_Perfect - CSingleton<CMapPlayer>.Instance.m_num_Good;
		m_score.To = CSingleton<CMapPlayer>.Instance.m_score;
		m_combo.To = CSingleton<CMapPlayer>.Instance.m_combo_peak;
		// Full combo is shown only when the peak combo equals the total note count.
		m_fullCombo.gameObject.SetActive(CSingleton<CMapPlayer>.Instance.m_combo_peak == CMapPlayer.TOTAL_NOTES);

        CMP_Mode Mode = CSingleton<CMapPlayer>.Instance.m_mode;

		
        if (Mode.Bleed)
		{
            // BLEED
            modes[3].sprite = modeRed;
            modeCaption[3].sprite = modeBleedSprite;
			modesFlick[3].SetActive(true);
		}
		else 
		{
			modesFlick[3].SetActive(false);
		}

		// Only Narrow values 25, 50 and 75 light the slot, and any other value hides it.
		if (Mode.Narrow == 25)
		{
			// Narrow
			modes[1].sprite = modeRed;
			modeCaption[1].sprite = modeNarrowSprite[2];
			modesFlick[1].SetActive(true);
		}
        else if (Mode.Narrow == 50)
        {
			// Narrow
			modes[1].sprite = modeRed;
			modeCaption[1].sprite = modeNarrowSprite[1];
			modesFlick[1].SetActive(true);
		}
        else if (Mode.Narrow == 75)
        {
			// Narrow
			modes[1].sprite = modeRed;
			modeCaption[1].sprite = modeNarrowSprite[0];
			modesFlick[1].SetActive(true);
		}
		else 
		{
			modesFlick[1].SetActive(false);
		}

		if (Mode.Mirror)
		{
			// Mirror
			modes[2].sprite = modeBlue;
			modeCaption[2].sprite = modeMirrorSprite;
			modesFlick[2].SetActive(true);
		}
		else 
		{
			modesFlick[2].SetActive(false);
		}
		
        // AUTO
        if (Mode.LAuto && Mode.RAuto && Mode.PAuto)
        {
			modes[0].sprite = modeBlue;
			modeCaption[0].sprite = modeAutoSprite[3];
			modesFlick[0].SetActive(true);
        }
        else if (Mode.LAuto && Mode.RAuto)
        {
			// Left+Right
			modes[0].sprite = modeBlue;
			modeCaption[0].sprite = modeAutoSprite[2];
			modesFlick[0].SetActive(true);
        }
        else if (Mode.LAuto)
        {
			// Left
			modes[0].sprite = modeBlue;
			modeCaption[0].sprite = modeAutoSprite[0];
			modesFlick[0].SetActive(true);
        }
		else if (Mode.RAuto)
        {
			// Right
			modes[0].sprite = modeBlue;
			modeCaption[0].sprite = modeAutoSprite[1];
			modesFlick[0].SetActive(true);
        }
		else 
		{
			modesFlick[0].SetActive(false);
		}


		// Only Accel values 1 and 2 light the slot.
		if (Mode.Accel == 1)
		{
			modes[4].sprite = modeBlue;
			modeCaption[4].sprite = modeAccelSprite[0];
			modesFlick[4].SetActive(true);
		}
		else if (Mode.Accel == 2)
		{
			modes[4].sprite = modeBlue;
			modeCaption[4].sprite = modeAccelSprite[1];
			modesFlick[4].SetActive(true);
		}
		else 
		{
			modesFlick[4].SetActive(false);
		}

        modesFlick[5].SetActive(false); // Beats
        modesFlick[6].SetActive(false); // Delay
		modesFlick[7].SetActive(false); // HighSpeed

		// Plays the clip silently for one frame, then stops it, restores the volume and rewinds to
		// time 0, yielding a frame between steps, so startPlay's Play begins at the start at the
		// original volume.
		AudioSource audioS = GetComponent<AudioSource>();
		float origVol = audioS.volume;

		audioS.volume = 0;
		audioS.Play();
		yield return 0;
		audioS.Stop();
		audioS.volume = origVol;
		yield return 0;
		audioS.time = 0;
		yield return 0;

		// Hides the button and shows loading. The callback touches the UI only if the map player
		// page is still open and this object still exists, and a failure brings the button back
		// for another try.
		fbBtn.onPressedEvent += delegate {
			fbLoading.SetActive(true);
			fbBtn.setEnable(true);
			fbBtn.gameObject.SetActive(false);

			// sd and score are captured from this coroutine, so the post uses the values read
			// earlier in preload.
			CFacebook.PostScore(sd.Name, sd[CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID].LevelName.ToString(), score, CGameSetting.getGrade(score), delegate(bool res) {
				if (CGlobalMgr.get().page == CGlobalMgr.Page.MAP_PLAYER && gameObject != null) {
					fbLoading.SetActive(false);
					if (res) {
						fbFinish.SetActive(true);
					} else {
						fbBtn.setEnable(true);
						fbBtn.gameObject.SetActive(true);
					}
				}
			});
		};

		twBtn.onPressedEvent += delegate {
			twLoading.SetActive(true);
			twBtn.setEnable(true);
			twBtn.gameObject.SetActive(false);

			EGameGrade gr = CGameSetting.getGrade(score);
			CTwitter.PostScore(sd.Name, sd[CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID].LevelName.ToString(), score, gr, delegate(bool res) {
				if (CGlobalMgr.get().page == CGlobalMgr.Page.MAP_PLAYER && gameObject != null) {
					twLoading.SetActive(false);
					if (res) {
						twFinish.SetActive(true);
					} else {
						twBtn.setEnable(true);
						twBtn.gameObject.SetActive(true);
					}
				}
			});
		};

		yield return 0;

		// This function lag
		Shader.WarmupAllShaders();
	}

	public void SetNewScore(bool newScore, int OldScore, bool newCombos) {
		// The best-score view counts from 0 up to the old best, and showNewBest later continues
		// from there.
		this.m_bestScore.From = 0;
		this.m_bestScore.To = OldScore;
		
        // The renderer's enabled flag also records whether this run set a new best, and
        // showNewBest reads it back.
        newBest.GetComponent<SpriteRenderer>().enabled = newScore;

        newCombo.SetActive(newCombos);
	}

	public void startPlay() {
		GetComponent<Animation>().Play();

		GetComponent<AudioSource>().Play();

		StartCoroutine(playWait());
	}
	
	private IEnumerator playWait() {
		yield return 0;

		// Moves the screen to its local origin one frame after the animation and audio start.
		transform.localPosition = Vector3.zero;
	}

	public void endDetecting() {
		// Sends StopDetect to every component on this object and its children.
		BroadcastMessage("StopDetect");
	}

	public void showRankLocked() {
		// Applies only to a player without the full version whose rank has reached the limit.
		// Answering yes opens the Premium shop item, and the box is dismissed either way.
		if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.FullVersion != CGlobalMgr.SaveMgr.saveData.PlayerInfo.FULL &&
			CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank == CGameSetting.getRankLimit()) {
		
			CUILayer.MessageBox(CMultiLangMgr.getString("_mess_rank_lock_FREE"), CUI_MessageBox.MB_Type.YES_NO, 
				delegate(CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) { 
					if (yes == CUI_MessageBox.MB_ActionType.YES) {
						CGlobalMgr.Shop.loadAndOpenItem(CSingleton<CMapPlayer>.InstanceGameObject, null, null, "Premium");
					}
					
					mb.Dismiss();
			});
		}
	}

	public void cloudUpload() {
		cloudLoading.SetActive(true);

		// The callback checks that the page and every status object still exist before changing
		// them. The network save below starts at the same time, and its result is ignored.
		CGlobalMgr.Server.UploadRecordWithCB(false, CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID, delegate(CServer.Result result) {
			bool succeded = !result.IsError();

			// IF SCENE STILL EXISTS
			if (CGlobalMgr.get().page == CGlobalMgr.Page.MAP_PLAYER && gameObject != null && cloudLoading != null && cloudSucced != null && cloudFailed != null && cloudFailed.gameObject != null) {
				cloudLoading.SetActive(false);
				if (succeded) {
					cloudSucced.SetActive(true);
				} else {
					cloudFailed.gameObject.SetActive(true);
				}
			}
		});

		CGlobalMgr.NetworkSave.Save(ENetworkSource.LOCAL_OR_REMOTE, ENetworkSaveAction.WRITE, false, delegate(ENetworkSaveResult res) { });
	}

	public void rankingUpload() {
		rankingLoading.SetActive(true);
		// Hides both result objects first, so a retry always starts from the loading state.
		rankingFailed.gameObject.SetActive(false);
		rankingSucced.gameObject.SetActive(false);

		string mapAssetMapID = CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID;
		int mapPlayerScore = CSingleton<CMapPlayer>.Instance.m_score;
		CSocial.g_instance.submitScoreToLeaderBoard(mapAssetMapID, mapPlayerScore, (bool r) => {
			// IF SCENE STILL EXISTS
			if (CGlobalMgr.get().page == CGlobalMgr.Page.MAP_PLAYER && gameObject != null) {
				rankingLoading.gameObject.SetActive(false);
				if (r) {
					rankingSucced.gameObject.SetActive(true);
					rankingFailed.gameObject.SetActive(false);
				} else {
					rankingFailed.gameObject.SetActive(true);
					rankingSucced.gameObject.SetActive(false);
					rankingFailed.setEnable(true);
				}
			}
		});
	}

	public void PlayGrade() {
		grade.GetComponent<Animation>().Play();

		StartCoroutine(playGradeWait());
	}
	
	private IEnumerator playGradeWait() {
		yield return 0;

		grade.transform.localPosition = Vector3.zero;
	}

	public void showNewCombo() {
		newCombo.GetComponent<Animator>().Play("_ui3_newCombo_In");
	}

	public void showNewBest() {
		// On a new best, the view rolls from the old best to this run's score, for example 800000
		// to 850000. Otherwise From equals To, so the view restarts but stays at the old best.
		if (newBest.GetComponent<SpriteRenderer>().enabled) {
			newBest.GetComponent<Animator>().Play("_ui3_newBest_In");
			this.m_bestScore.From = this.m_bestScore.To;
			this.m_bestScore.To = CSingleton<CMapPlayer>.Instance.m_score;
			this.m_bestScore.t = 0;
		} else {
			this.m_bestScore.From = this.m_bestScore.To;
			this.m_bestScore.t = 0;
		}
	}
}
