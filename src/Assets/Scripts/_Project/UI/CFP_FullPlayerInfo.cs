/*
 * Builds the full player-info screen from save data: bits, rank, rank limit, experience bar, total
 * experience, per-grade counts of high scores and the last sync time. reload recomputes all of it
 * on Start and on every enable. The page switcher only sets a target x offset, and Update slides
 * the pages container towards it. The back button shows the avatar, then a coroutine saves, waits
 * one frame and returns to the avatar frame and free-play UI.
 */
using UnityEngine;
using System.Collections;
using System;

public class CFP_FullPlayerInfo : MonoBehaviour
{
    public CUI_Button back;
    public CUI_Button codeEntry;
    public CUI_TextField codeText;
    public CFP_AvatorFrame frame;
    public CUI_Button achievementBtn;

    public TextMesh lastSyncTime;

    public CNumberView bits;
    public CNumberView rank;
    public CNumberView limit;
    public CNumberView exp;
    public RectTransform bar;

    public SpriteRenderer premium;
    public Sprite premiumOn;
    public Sprite premiumOff;

    public CNumberView ONum;
    public CNumberView YNum;
    public CNumberView XNum;
    public CNumberView SNum;
    public CNumberView ANum;
    public CNumberView BNum;
    public CNumberView CNum;
    public CNumberView DNum;
    public CNumberView TotalNum;
    public CNumberView TotalExp;
    [SerializeField]
    private C4_PlayerInfoUI_PageSwitcher pageSwitcher = null;
    public Transform pages;
    /// <summary>
    /// Target x of pages; each page is 1920 units wide, so 0, -1920 and -3840 show the player info,
    /// character and code pages.
    /// </summary>
    private float target = 0;
    public CFP_UIAnimation fpui;
    
	void OnEnable()
    {
        transform.localPosition = Vector3.zero;
        reload();

        // Asks the code server to check its local records each time this screen is enabled.
        CSingletonGlobal<CDnxCodeServer>.Instance.checkAllLocalRecord();
    }

    System.Collections.IEnumerator backCorotine()
    {
        CGlobalMgr.SaveMgr.Save();
        // Yielding 0 waits one frame after saving before the screen is switched.
        yield return 0;
        frame.showFullPlayerContent(true, -1);
        fpui.Show(1, true);
    }
	void Start ()
    {
        transform.localPosition = Vector3.zero;

        back.onPressedEvent += delegate
        {
            CSingleton<CFP_Avator>.Instance.showAvator(true);
            // The avatar is shown at once; the save and the screen switch happen in the coroutine.
            StartCoroutine(backCorotine());
        };
        codeEntry.onPressedEvent += delegate
        {
            // Submits whatever text is in the field, including an empty one.
            CSingletonGlobal<CDnxCodeServer>.Instance.codeEntry(codeText.text);
        };
        achievementBtn.onPressedEvent += delegate
        {
            CSocial.g_instance.openAchievements();
        };

        // Other page values leave target unchanged.
        pageSwitcher.onPageChangeWithNewPageInfo += (p) =>
        {
            if (p == C4_PlayerInfoUI_PageSwitcher.Page.PlayerInfo)
            {
                target = 0;
            }
            else if (p == C4_PlayerInfoUI_PageSwitcher.Page.Character)
            {
                target = -1920;
            }
            else if (p == C4_PlayerInfoUI_PageSwitcher.Page.Code)
            {
                target = -3840;
            }
        };
        reload();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!Mathf.Approximately(pages.localPosition.x, target))
        {
            // Each frame moves 10*deltaTime of the remaining distance, e.g. about one sixth at 60
            // fps, so the slide eases out; the snap below ends the approach once Approximately
            // holds.
            pages.localPosition = Vector3.Lerp(pages.localPosition, new Vector3(target, 0, 0), 10f * Time.deltaTime);
            if (Mathf.Approximately(pages.localPosition.x, target))
            {
                pages.localPosition = new Vector3(target, 0, 0);
            }
        }
	}

    void reload()
    {
        CSaveFactory2.SaveData data = CGlobalMgr.SaveMgr.saveData;
        // Each number view is set white before its text; the placeholder greying runs after all
        // values are known.
        bits.color = Color.white;
        bits.number = data.PlayerInfo.Bits.ToString();
        rank.color = Color.white;
        rank.number = data.PlayerInfo.Rank.ToString();
        limit.color = Color.white;
        limit.number = CGameSetting.getRankLimit().ToString();

        int deltaExp = CPlayerInfo.getDeltaExp(data.PlayerInfo.Rank);
        // Bar width runs from 61 at no experience to 490 at deltaExp. The float cast avoids
        // integer division, e.g. 50 of 100 gives 275.5, and Lerp clamps the fraction to 0..1.
        bar.sizeDelta = Vector2.Lerp(new Vector2(61, 67), new Vector2(490, 67), (float)data.PlayerInfo.Experience / deltaExp);
        // Shows experience minus the amount this rank needs, e.g. 30 of 100 shows -70.
        exp.number = (data.PlayerInfo.Experience - deltaExp).ToString();

        long totalE = 0;
        // Total experience is the deltaExp of each finished rank, 1 to Rank-1, plus the current
        // experience; e.g. at rank 3 it adds the amounts for ranks 1 and 2.
        for (int i = 1; i < data.PlayerInfo.Rank; ++i)
        {
            totalE += CPlayerInfo.getDeltaExp(i);
        }
        totalE += data.PlayerInfo.Experience;
        TotalExp.number = totalE.ToString();

        int O = 0;
        int X = 0;
        int Y = 0;
        int S = 0;
        int A = 0;
        int B = 0;
        int C = 0;
        int D = 0;
        int E = 0;

        // Uses a long because it sums the high scores of every map.
        long total = 0;

        for (int i = 0; i < CSongList.songList.Songs.Count; ++i)
        {
            CSongList.SongData song = CSongList.songList.Songs[i];
            for (int j = 0; j < song.RegularMaps.Count; ++j)
            {
                // Saved progress is looked up by map id; each regular and extra map of each song
                // adds its high score to total and one to its grade's count.
                var map = CGlobalMgr.SaveMgr.saveData.Maps[song.RegularMaps[j].id];
                total += map.HighScore;

                var grade = CGameSetting.getGrade(map.HighScore);
                if (grade == EGameGrade.O)
                    O += 1;
                if (grade == EGameGrade.Y)
                    Y += 1;
                if (grade == EGameGrade.X)
                    X += 1;
                if (grade == EGameGrade.S)
                    S += 1;
                if (grade == EGameGrade.A)
                    A += 1;
                if (grade == EGameGrade.B)
                    B += 1;
                if (grade == EGameGrade.C)
                    C += 1;
                if (grade == EGameGrade.D)
                    D += 1;
                if (grade == EGameGrade.E)
                    E += 1;
            }
            for (int j = 0; j < song.ExtraMaps.Count; ++j)
            {
                var map = CGlobalMgr.SaveMgr.saveData.Maps[song.ExtraMaps[j].id];
                total += map.HighScore;

                var grade = CGameSetting.getGrade(map.HighScore);
                if (grade == EGameGrade.O)
                    O += 1;
                if (grade == EGameGrade.Y)
                    Y += 1;
                if (grade == EGameGrade.X)
                    X += 1;
                if (grade == EGameGrade.S)
                    S += 1;
                if (grade == EGameGrade.A)
                    A += 1;
                if (grade == EGameGrade.B)
                    B += 1;
                if (grade == EGameGrade.C)
                    C += 1;
                if (grade == EGameGrade.D)
                    D += 1;
                if (grade == EGameGrade.E)
                    E += 1;
            }
        }

        ONum.color = Color.white;
        YNum.color = Color.white;
        XNum.color = Color.white;
        SNum.color = Color.white;
        ANum.color = Color.white;
        BNum.color = Color.white;
        CNum.color = Color.white;
        DNum.color = Color.white;
        TotalNum.color = Color.white;

        ONum.number = O.ToString();
        YNum.number = Y.ToString();
        XNum.number = X.ToString();
        SNum.number = S.ToString();
        ANum.number = A.ToString();
        BNum.number = B.ToString();
        CNum.number = C.ToString();
        DNum.number = D.ToString();
        TotalNum.number = total.ToString();

        // Digit slots from the value's length up to the slot count are turned on in dark grey as
        // placeholders; e.g. a total of 12345 greys slots 5 to 11 once both total loops have run.
        for (int i = total.ToString().Length; i < 10; ++i)
        {
            TotalNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            TotalNum.digits[i].gameObject.SetActive(true);
        }

        // Grade counts use three slots, so a count of 7 greys slots 1 and 2.
        for (int i = O.ToString().Length; i < 3; ++i)
        {
            ONum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            ONum.digits[i].gameObject.SetActive(true);
        }

        for (int i = Y.ToString().Length; i < 3; ++i)
        {
            YNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            YNum.digits[i].gameObject.SetActive(true);
        }

        for (int i = X.ToString().Length; i < 3; ++i)
        {
            XNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            XNum.digits[i].gameObject.SetActive(true);
        }

        for (int i = S.ToString().Length; i < 3; ++i)
        {
            SNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            SNum.digits[i].gameObject.SetActive(true);
        }

        for (int i = A.ToString().Length; i < 3; ++i)
        {
            ANum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            ANum.digits[i].gameObject.SetActive(true);
        }

        for (int i = B.ToString().Length; i < 3; ++i)
        {
            BNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            BNum.digits[i].gameObject.SetActive(true);
        }

        for (int i = C.ToString().Length; i < 3; ++i)
        {
            CNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            CNum.digits[i].gameObject.SetActive(true);
        }

        for (int i = D.ToString().Length; i < 3; ++i)
        {
            DNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            DNum.digits[i].gameObject.SetActive(true);
        }

        for (int i = total.ToString().Length; i < 12; ++i)
        {
            TotalNum.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            TotalNum.digits[i].gameObject.SetActive(true);
        }

        // Rank and limit also use three slots; total experience uses twelve.
        for (int i = data.PlayerInfo.Rank.ToString().Length; i < 3; ++i)
        {
            rank.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            rank.digits[i].gameObject.SetActive(true);
        }
        for (int i =  CGameSetting.getRankLimit().ToString().Length; i < 3; ++i)
        {
            limit.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            limit.digits[i].gameObject.SetActive(true);
        }

        for (int i = totalE.ToString().Length; i < 12; ++i)
        {
            TotalExp.digits[i].color = new Color(0.2f, 0.2f, 0.2f);
            TotalExp.digits[i].gameObject.SetActive(true);
        }


        // The premium sprite reflects CPlayerInfo.isFullVersion.
        if (CPlayerInfo.isFullVersion())
        {
            premium.sprite = premiumOn;
        }
        else
        {
            premium.sprite = premiumOff;
        }

        long lastSyncRecord = data.LocalData.LastUploadrecord;
        // The last sync is the later of the record and player-info upload stamps.
        if (data.LocalData.LastUploadPlayerInfo > data.LocalData.LastUploadrecord)
            lastSyncRecord = data.LocalData.LastUploadPlayerInfo;

        // Zero shows a row of dashes; otherwise the stamp is read with DateTime.FromBinary and
        // printed as day/month/year with 24-hour time.
        if (lastSyncRecord == 0)
        {
            lastSyncTime.text = "- - - - - - - - - -";
        }
        else
        {
            lastSyncTime.text = String.Format("{0:dd/MM/yyyy HH:mm:ss}", DateTime.FromBinary(lastSyncRecord));
        }
    }
}
