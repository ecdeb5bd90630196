/*
 * Runs the free-play start overlay. A first press of startBtn opens the panel and animates in
 * eight option buttons; a later press saves the current page's mod settings and loads the selected
 * map with its cover. Start gives each option button a press handler that cycles one field of the
 * MapMod from GetMod for the current page and sets the matching sprite. setVisible goes the other
 * way, reading that MapMod to set every button's sprite when the panel opens. Animate stages
 * fades, slides and the BtnEnable flag on the shared CAnim timer, running forward at animateSpeed
 * 1.3 to open and backward at -1.3 to close.
 */
using System.Collections;
using UnityEngine;

public class CFP_StartOverlay : CAnim {
    public CFP_SongAssetMgr songAssetMgr;
    public CFP_SpeedlLine line;

    public CFP_LoopBtn autoBtn;
    public CFP_LoopBtn mirrorBtn;
    public CFP_LoopBtn narrowBtn;
    public CFP_LoopBtn bleedBtn;
    public CFP_LoopBtn accelBtn;
    public CFP_LoopBtn[] Btn;
    public CUI_Button startBtn;
    public Collider2D exitCollider;
    public SpriteRenderer bg;
    public SpriteRenderer bg2;
    public SpriteRenderer playBtn;
    public GameObject flick;
    public SpriteRenderer modeCaption;
    public SpriteRenderer playBase;
    public SpriteRenderer playcaption;
    public CFP_UIAnimation fpui;

	/// <summary>
	/// Stays false until the opening animation passes timer 0.5; while it is false, a start press
	/// opens the overlay instead of launching play.
	/// </summary>
	private bool BtnEnable;
	
	/// <summary>
	/// Sprite indices for autoBtn. The press handler's index values line up with them, so presses
	/// step OFF → R → L → LR → FULL → OFF. AUTO_DIS (0) is the locked look shown without the full
	/// version.
	/// </summary>
	const int AUTO_DIS = 0;
	const int AUTO_OFF = 1;
	const int AUTO_R = 2;
	const int AUTO_L = 3;
	const int AUTO_LR = 4;
    const int AUTO_FULL = 5;
	
	/// <summary>
	/// Sprite indices for bleedBtn. BLEED_ON_LOCK (3) is shown on the EXTRA page without the full
	/// version; the press handler has no branch for it, so presses there change nothing.
	/// </summary>
	const int BLEED_DIS = 0;
	const int BLEED_OFF = 1;
	const int BLEED_ON = 2;
    const int BLEED_ON_LOCK = 3;
	
	// Use this for initialization
	void Start () {
		// Inherited animation length; it matches the over(1.1f) block in Animate, which pins the
		// final layout.
		length = 1.1f;
		// Enabled only while the overlay is open; see setVisible.
		exitCollider.enabled = false;
        autoBtn.onPressed = delegate(CFP_LoopBtn btn, int index) {
            // The MapMod is fetched on every press, so each handler edits the settings of
            // whichever page is current at that moment.
            var mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);

            // Without the full version, a press only shows the unlock message and clears the auto
            // flags; the sprite is left as it was.
            if (!CPlayerInfo.isFullVersion())
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_need_to_unlock_mode"));

                mod.LAuto = false;
                mod.RAuto = false;
                mod.PAuto = false;
                return;
            }

            // Index 1 (AUTO_OFF) moves to right-only auto. PAuto is set only in the FULL step,
            // which also sets LAuto and RAuto.
            if (index == 1)
            {
                btn.setBtnSprite(2);
                mod.LAuto = false;
                mod.RAuto = true;
                mod.PAuto = false;
            }
            else if (index == 2)
            {
                btn.setBtnSprite(3);
                mod.LAuto = true;
                mod.RAuto = false;
                mod.PAuto = false;
            }
            else if (index == 3)
            {
                btn.setBtnSprite(4);
                mod.LAuto = true;
                mod.RAuto = true;
                mod.PAuto = false;
            }
            else if (index == 4) {
                btn.setBtnSprite(5);
                mod.LAuto = true;
                mod.RAuto = true;
                mod.PAuto = true;
            }
            else if (index == 5)
            {
                btn.setBtnSprite(1);
                mod.LAuto = false;
                mod.RAuto = false;
                mod.PAuto = false;
            }
        };
		mirrorBtn.onPressed = delegate(CFP_LoopBtn btn, int index) {
            var mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);

            if (!CPlayerInfo.isFullVersion())
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_need_to_unlock_mode"));

                mod.Mirror = false;
                return;
            }

            // Two-state toggle: index 1 turns Mirror on with sprite 2, and index 2 turns it off
            // with sprite 1.
            if (index == 1)
            {
                mod.Mirror = true;
                btn.setBtnSprite(2);

            }
            else if (index ==2)
            {
                mod.Mirror = false;

                btn.setBtnSprite(1);

            }
        };
		
		bleedBtn.onPressed = delegate(CFP_LoopBtn btn, int index) {
            var mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);

		// This handler has no full-version check. An index of BLEED_ON_LOCK matches neither
		// branch, so Bleed stays as it is.
		if (index == BLEED_OFF){
                mod.Bleed = true;
			btn.setBtnSprite(BLEED_ON); 
            }
		else if (index == BLEED_ON) {
                mod.Bleed = false;
			btn.setBtnSprite(BLEED_OFF);
            }
        };

        narrowBtn.onPressed += delegate(CFP_LoopBtn btn, int index) {
            var mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);

            if (!CPlayerInfo.isFullVersion())
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_need_to_unlock_mode"));

                mod.Narrow = 100;
                return;
            }

            // Narrow steps 100 → 75 → 50 → 25 → 100 with sprites 1 to 4; setVisible maps the same
            // values back to these sprites.
            if (index == 1)
            {
                mod.Narrow = 75;
                btn.setBtnSprite(2);

            }
            else if (index == 2)
            {
                mod.Narrow = 50;
                btn.setBtnSprite(3);

            }
            else if (index == 3)
            {
                mod.Narrow = 25;
                btn.setBtnSprite(4);

            }
            else if (index == 4)
            {
                mod.Narrow = 100;
                btn.setBtnSprite(1);
            }
        };

        accelBtn.onPressed += delegate (CFP_LoopBtn btn, int index) {
            var mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);

            if (!CPlayerInfo.isFullVersion())
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_need_to_unlock_mode"));

                mod.Accel = 0;
                return;
            }

            // Accel cycles 0 → 1 → 2 → 0 with sprites 1 to 3.
            if(index == 1)
            {
                mod.Accel = 1;
                btn.setBtnSprite(2);
            } else if (index == 2)
            {
                mod.Accel = 2;
                btn.setBtnSprite(3);
            } else if (index == 3)
            {
                mod.Accel = 0;
                btn.setBtnSprite(1);
            }
        };


        startBtn.onPressedEvent+=delegate {
            // First press: closes other free-play UI through UIClear, opens this overlay and hides
            // fpui. Play starts only on a later press, after Animate has set BtnEnable.
            if (BtnEnable == false) {
                CSingleton<CFreePlaySceneMgr>.Instance.UIClear(this);
                setVisible(true);
                fpui.Hide(1);
            }
            else if (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock) {
                BtnEnable = false;
                CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock = true;
                string mapID = CSingleton<CFreePlaySceneMgr>.Instance.m_currentMap.id;
                var mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);
                // The BGA setting is copied into the mod before Save, so both the saved mod and
                // the one later passed to MapPlayer.load carry it.
                mod.BGAnimMode = CGlobalMgr.SaveMgr.saveData.Setting.EnableBGA;

                CGlobalMgr.SaveMgr.Save();
                StartCoroutine(LoadCoverAndPlay(mapID));
            }
        };
        // Btn must hold at least eight entries. They start disabled and transparent, and Animate
        // enables them as they slide in.
        for (int i=0;i<8;i++){
            Btn[i].setEnable(false);
        }
        
        startBtn.transform.localPosition = new Vector3(0.0f,12.0f,-180.0f);
        for (int i=0;i<8;i++){
            Btn[i].color = new Color(0.0f,0.0f,0.0f,0.0f);
            // Initial layout: x = -100*i - 200, with y alternating 0 and 96; for example, i=1
            // gives (-300, 96).
            Btn[i].transform.localPosition = new Vector3(i*-100 -200,i%2==0?0:96,-180.0f);
        }
        line.anim(0.0f);
    }

    IEnumerator LoadCoverAndPlay(string mapID) {
        // Uses the cached cover when there is one. Otherwise it waits for the asynchronous package
        // load by cover id, then passes the map id, scene object, cover and the page's mod to
        // MapPlayer.load.
        CSongList.SongData songda = CSongList.songList.getByMapID(mapID);
        var cover = songAssetMgr.getCoverFromCache(songda, true);
        if (cover == null) {
            var coverLC = new CLoadPkgMgr.CLoadPkgAsynOp<Sprite>();
            yield return coverLC.getAsyn(songda.Cover.id);
            cover = coverLC.obj;
        }
        CGlobalMgr.MapPlayer.load(mapID, CSingleton<CFreePlaySceneMgr>.InstanceGameObject, null, cover, CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType));
    }

    void FreePlayUIClear(Object obj) {
        // Hides this overlay unless the object passed is this overlay itself.
        if (obj != this) {
            setVisible(false);
        }
    }

    public override void Animate() {
        // Past 0.2 the caption, all eight buttons and the speed line are active, in either
        // direction.
        if (over(0.2f)) {
            modeCaption.gameObject.SetActive(true);
            for (int i = 0; i < 8; i++) {
                Btn[i].gameObject.SetActive(true);
            }
            line.gameObject.SetActive(true);
        }
        // When a closing run reaches timer 0, the overlay is parked at z -1930, the same spot
        // setVisible(false) uses.
        if (animateSpeed < 0 && timer <= 0.0f) {
            transform.localPosition = new Vector3(0.0f, 0.0f, -1930.0f);

        }
        // playBase and playcaption fade over 0.1–0.3 when opening and over 0.1–0.4 when closing;
        // when closing, playBase's fade uses the qu_t curve.
        if (animateSpeed > 0 && inside(0.1f, 0.3f)) {
            playBase.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), t);
            playcaption.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), t);
            playcaption.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.7f, 0.7f, 0.7f), qu_t);
        } else if (animateSpeed < 0 && inside(0.1f, 0.4f)) {
            playBase.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), qu_t);
            playcaption.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), t);
            playcaption.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.7f, 0.7f, 0.7f), qu_t);
        }

        // playBase grows to 3× when opening but only to 1.5× when closing.
        if (animateSpeed > 0 && inside(0.1f, 0.4f)) {
            playBase.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(3.0f, 3.0f, 3.0f), qu_t);
        } else if (animateSpeed < 0 && inside(0.1f, 0.5f)) {
            playBase.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.5f, 1.5f, 1.5f), qu_t);
        }

		// The start button rests at (9, 0) before 0.15, then slides to (585, -11) between 0.15 and
		// 0.65 on the sm_t curve.
		if (timer < 0.15f) {
            startBtn.transform.localPosition = new Vector3(9.0f, 0.0f, -180.0f);
        } if (inside(0.15f, 0.65f)) {
            startBtn.transform.localPosition = Vector3.Lerp(new Vector3(9.0f, 0.0f, -180.0f), new Vector3(585.0f, -11.0f, -180.0f), sm_t);
        } if (inside(0.6f, 0.7f)) {
            playBtn.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 0.5f), CMath.smLerp(t));
        }
		
        if (over(0.7f)) {
            flick.SetActive(true);
        } else if (under(0.7f)) {
            flick.SetActive(false);
        }
		// Only a forward run faster than 1.0 (the 1.3 set by setVisible) sets BtnEnable, once past
		// 0.5; setVisible clears it on both open and close.
		if (animateSpeed>1.0f && timer>0.5f){
            BtnEnable = true;
        }
		if (inside(0.5f,0.8f)){
            bg.color = bg2.color = Color.Lerp(new Color(1.0f,1.0f,1.0f,0.0f),Color.white, t);
            bg.transform.localScale = Vector3.Lerp(new Vector3(2000.0f,1.25f,1.0f),new Vector3(2000.0f,1.0f,1.0f),sm_t);
            bg2.transform.localScale = Vector3.Lerp(new Vector3(2000.0f,-1.25f,1.0f),new Vector3(2000.0f,-1.0f,1.0f),sm_t);
			bg.gameObject.SetActive(t != 0.0f);
			bg2.gameObject.SetActive(t != 0.0f);

        }
		if (inside(0.6f,0.7f)){
            modeCaption.color = Color.Lerp(new Color(1.0f,1.0f,1.0f,0.0f), Color.white ,t);
            modeCaption.transform.localScale = Vector3.Lerp(new Vector3(0.9f,0.95f,1.0f),Vector3.one,sm_t);

        }
		// Staggered windows: button i animates from 0.45+0.05i to 0.65+0.04i, so i=0 uses
		// 0.45–0.65 and i=7 uses 0.80–0.93.
		for (int i=0;i<8;i++){
			if(inside(0.45f+ i*0.05f, 0.65f +i*0.04f)){
				Btn[i].color = Color.Lerp(new Color(0.0f,0.0f,0.0f,0.0f), Color.white ,t);
				// Each button slides 250 units right to x = -129*i, with y alternating 0 and 130;
				// for example, i=3 moves from (-637, 130) to (-387, 130).
				Btn[i].transform.localPosition = Vector3.Lerp(new Vector3(i*-129 -250,i%2==0?0:130,-180.0f), new Vector3(i*-129 ,i%2==0?0:130,-180.0f), CMath.smLerp(t));
				if (animateSpeed>0){
					Btn[i].setEnable(true);
				}
			}
		}
		if (inside(0.6f,1.0f)) {
            line.anim(t);
        }
        // Past 1.1, every button is forced enabled and placed at its final position, and the start
        // button is pinned at its end spot.
        if (over(1.1f)) {
            for (int i = 0; i < 8; i++) {
                Btn[i].setEnable(true);
            }
            
            startBtn.transform.localPosition = new Vector3(585.0f, -11.0f, -180.0f);
            for (int i=0;i<8;i++){
                Btn[i].color = Color.white;
                Btn[i].transform.localPosition = new Vector3(i*-129 ,i%2==0?0:130,-180.0f);
            }
        }
        // Below 0.4, fpui.Show is called on every frame, bringing that UI back as the overlay
        // closes.
        if (under(0.4f)) {
            fpui.Show(1.0f);
        }
        // Near zero, the timer is clamped to 0 and the hidden layout is restored, so the next
        // opening starts from the offset positions with its elements inactive.
        if (under(0.01f)) {
            timer = 0.0f;
            startBtn.transform.localPosition = new Vector3(9.0f, 0.0f, -180.0f);
            
            for (int i=0;i<8;i++){
                Btn[i].color = new Color(0.0f,0.0f,0.0f,0.0f);
                Btn[i].transform.localPosition = new Vector3(i*-129 -250,i%2==0?0:130,-180.0f);
            }
            
            modeCaption.gameObject.SetActive(false);
            for (int i=0;i<8;i++){
                Btn[i].gameObject.SetActive(false);
            }
            line.gameObject.SetActive(false);
            fpui.Show(1.0f);
        }
        
    }
	
	// Update is called once per frame
	void Update () {
        AnimUpdate();
	}
	
	/// <summary>
	/// Releasing a click on this object's collider closes the overlay.
	/// </summary>
	void OnMouseUp(){
		setVisible(false);	
	}
	
	public void setVisible(bool vis){
		// Opening: hides the avatar GUI, brings the overlay forward to z -5000 and runs the
		// animation forward. BtnEnable is cleared so the start button cannot launch play until
		// Animate sets it again.
		if (vis){
            CSingleton<CFP_Avator>.Instance.setGUIVisible(false, true, 2.0f);
            transform.localPosition = new Vector3(0.0f, 0.0f, -5000.0f);
            BtnEnable = false;
            animateSpeed = 1.3f;
            exitCollider.enabled = true;

            CSaveFactory2.MapMod mod = CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType);
			//auto btn
			if (mod.PAuto) {
				autoBtn.setBtnSprite(AUTO_FULL);
            } else if (mod.LAuto && mod.RAuto) {
				autoBtn.setBtnSprite(AUTO_LR);
            } else if (mod.LAuto) {
                autoBtn.setBtnSprite(AUTO_L);
            } else if (mod.RAuto) {
				autoBtn.setBtnSprite(AUTO_R);
            } else {
				autoBtn.setBtnSprite(AUTO_OFF);
            }


			if (mod.Mirror) {
				mirrorBtn.setBtnSprite(2);
			}else{
				mirrorBtn.setBtnSprite(1);
			}


			// Any Narrow value other than 25, 50 or 75 shows sprite 1, the same as 100.
			if (mod.Narrow == 25) {
				narrowBtn.setBtnSprite(4);
            } else if (mod.Narrow == 50) {
                narrowBtn.setBtnSprite(3);
            } else if (mod.Narrow == 75) {
                narrowBtn.setBtnSprite(2);
            } else {
                narrowBtn.setBtnSprite(1);
            }

            // An Accel value outside 0–2 leaves the current sprite unchanged.
            if (mod.Accel == 0)
            {
                accelBtn.setBtnSprite(1);
            } else if (mod.Accel == 1)
            {
                accelBtn.setBtnSprite(2);
            } else if (mod.Accel == 2)
            {
                accelBtn.setBtnSprite(3);
            }

            // The EXTRA page forces Bleed on before the bleed sprite is chosen.
            if (CGlobalMgr.FreePlay.get().pageType == EFreePlayPage.EXTRA) {
                mod.Bleed = true;
            }


            if (mod.Bleed) {
                bleedBtn.setBtnSprite(BLEED_ON);
            } else {
                bleedBtn.setBtnSprite(BLEED_OFF);
            }
            
			line.setSpeed( CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType).speed);

            // This block runs last, so for players without the full version it overrides the
            // sprites set above with the locked sprite 0 and resets the mods. On EXTRA, bleed is
            // set back on with the BLEED_ON_LOCK sprite.
            if (!CPlayerInfo.isFullVersion())
            {
                mirrorBtn.setBtnSprite(0);
                mod.Mirror = false;
                autoBtn.setBtnSprite(0);
                mod.LAuto = false;
                mod.RAuto = false;
                mod.PAuto = false;

                narrowBtn.setBtnSprite(0);
                mod.Narrow = 100;

                bleedBtn.setBtnSprite(0);
                mod.Bleed = false;

                mod.Accel = 0;
                accelBtn.setBtnSprite(0);

                if (CGlobalMgr.FreePlay.get().pageType == EFreePlayPage.EXTRA)
                {
                    bleedBtn.setBtnSprite(3);
                    mod.Bleed = true;
                }
            }

        } else {
            // Closing: runs the animation backward, parks the overlay at z -1930, and disables
            // every button at once instead of waiting for Animate.
            BtnEnable = false;
            animateSpeed = -1.3f;
            exitCollider.enabled = false;
            transform.localPosition = new Vector3(0.0f, 0.0f, -1930.0f);
			for (int i=0;i<8;i++){
				Btn[i].setEnable(false);
			}
		}
	}
	
}
