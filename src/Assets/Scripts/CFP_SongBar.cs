/*
 * Fills the free-play song bar. setSongInfo picks sprite or text for the song and author names,
 * then passes the scene manager's current song and level counter to the level button. setLevel
 * reads the map's saved record to show the high score, grade, hit counts, full-combo mark,
 * leaderboard button and mod icons. chPage flips between the score and achievement pages, and
 * Start resets the bar to the score page.
 */
using UnityEngine;

public class CFP_SongBar : MonoBehaviour
{
	[SerializeField]
	private CFP_LevelBtn levelBtn;
	[SerializeField]
	private CFP_WhiteLine whitLine;
	[SerializeField]
	private CFP_LevelNumber levelNumber;
	[SerializeField]
	private SpriteRenderer m_SongName;
	[SerializeField]
	private TextMesh m_SongNameTextmesh;
	[SerializeField]
	private SpriteRenderer m_Author;
	[SerializeField]
	private TextMesh m_AuthorTextmesh;
	[SerializeField]
	private CFP_NumberView_Anim highScore;
	[SerializeField]
	private GameObject fullCombo;
	[SerializeField]
	private CNumberView PCount;
	[SerializeField]
	private CNumberView GCount;
	[SerializeField]
	private CNumberView MCount;
	[SerializeField]
	private CFP_Grade grade;
	[SerializeField]
	private CFP_LevelName levelName;
	[SerializeField]
	private SpriteRenderer authorName;
	[SerializeField]
	private SpriteRenderer songName;
	[SerializeField]
	private GameObject scorePage;
	[SerializeField]
	private GameObject achPage;
	[SerializeField]
	private CUI_Button achBtn;
	[SerializeField]
	private CFP_SongBar_Mod mod;
	private readonly Color[] levelColor = new Color[]
	{
		new Color(0f, 0.46875f, 0f),
		new Color(0f, 0.46875f, 0.46875f),
		new Color(0.46875f, 0f, 0f),
		new Color(0.46875f, 0f, 0.46875f),
		new Color(0.46875f, 0.46875f, 0.46875f),
		new Color(1f, 1f, 1f)
	};
	/// <summary>
	/// Indexed by (int)mapData.LevelName, so the six entries cover level-name values 0 to 5 only.
	/// </summary>
	private readonly Color[] lineUnderColor = new Color[]
	{
		new Color(0f, 1f, 0f),
		new Color(0f, 1f, 1f),
		new Color(1f, 0f, 0f),
		new Color(1f, 0f, 1f),
		new Color(0.5f, 0.5f, 0.5f),
		new Color(1f, 1f, 1f)
	};

	private void Start()
	{
		achPage.SetActive(false);
		scorePage.SetActive(true);
	}

	public void chPage()
	{
		scorePage.SetActive(!scorePage.activeSelf);
		// This line reads the state just set, so the achievement page always ends up opposite the
		// score page.
		achPage.SetActive(!scorePage.activeSelf);
	}

	public void setSongInfo(CSongList.SongData songData, bool anim)
	{
		// Each name uses its sprite when the asset has one and falls back to the text from
		// songData otherwise; only one of each pair stays active.
		if (songData.Asset.m_authorNameSprite != null)
		{
			authorName.gameObject.SetActive(true);
			authorName.sprite = songData.Asset.m_authorNameSprite;
			m_AuthorTextmesh.gameObject.SetActive(false);
		}
		else
		{
			authorName.gameObject.SetActive(false);
			m_AuthorTextmesh.gameObject.SetActive(true);
			m_AuthorTextmesh.text = songData.Author;
		}
		if (songData.Asset.m_songNameSprite != null)
		{
			songName.gameObject.SetActive(true);
			songName.sprite = songData.Asset.m_songNameSprite;
			m_SongNameTextmesh.gameObject.SetActive(false);
		}
		else
		{
			songName.gameObject.SetActive(false);
			m_SongNameTextmesh.gameObject.SetActive(true);
			m_SongNameTextmesh.text = songData.Name;
		}
		levelBtn.setSongData(CSingleton<CFreePlaySceneMgr>.Instance.m_currentSong, CSingleton<CFreePlaySceneMgr>.Instance.m_levelCounter);
	}

	public void setLevel(CSongList.MapData mapData)
	{
		levelName.setLevelName(mapData.LevelName);
		CSaveFactory2.MapData mData = CGlobalMgr.SaveMgr.saveData.Maps[mapData.id];
		highScore.setNumber(mData.HighScore);
		// A high score of 0 counts as not played: the grade is cleared and dashes replace the
		// number.
		if (mData.HighScore > 0)
		{
			EGameGrade grade = CGameSetting.getGrade(mData.HighScore);
			this.grade.setGrade(grade);
		}
		else
		{
			grade.setGradeNo();
			highScore.setNumber("-------");
		}
		levelNumber.setNumber(mapData.level);
		whitLine.SetColor(lineUnderColor[(int)mapData.LevelName]);
		PCount.color = PCount.color;
		GCount.color = GCount.color;
		MCount.color = MCount.color;
		PCount.number = "0000";
		GCount.number = "0000";
		MCount.number = "0000";
		PCount.number = mData.Prefect.ToString();
		GCount.number = mData.Good.ToString();
		MCount.number = mData.Miss.ToString();
		// For each count, digit positions 3 down to the count's length are shown in a dim tint.
		// For example, Prefect=25 has length 2, so positions 3 and 2 are set; a count of five or
		// more digits skips the loop.
		for (int i = 3; i >= mData.Prefect.ToString().Length; i--)
		{
			PCount.digits[i].color = new Color(0f, 0.4f, 0.4f);
			PCount.digits[i].gameObject.SetActive(true);
		}
		for (int i = 3; i >= mData.Good.ToString().Length; i--)
		{
			GCount.digits[i].color = new Color(0f, 0.4f, 0f);
			GCount.digits[i].gameObject.SetActive(true);
		}
		for (int i = 3; i >= mData.Miss.ToString().Length; i--)
		{
			MCount.digits[i].color = new Color(0.4f, 0f, 0f);
			MCount.digits[i].gameObject.SetActive(true);
		}
		// The full-combo mark shows only when the saved combo equals the map's combo value.
		fullCombo.SetActive(mData.Combo == mapData.combo);
		if (CSocial.g_instance.isLeaderBoardAvailable(mapData.id))
		{
			// Earlier handlers are removed first, so each press opens only the current map's
			// leaderboard, however many times setLevel runs.
			achBtn.unSubAllEvent();
			achBtn.onPressedEvent += () => CSocial.g_instance.openLeaderBoard(mapData.id);
			achBtn.gameObject.SetActive(true);
		}
		else
		{
			achBtn.gameObject.SetActive(false);
		}
		
		CSaveFactory2.MapModResult mapModResult = mData.ModHighScore;
		// Slot flags: 1 is set for narrow at any value other than 100, 2 for mirror, 3 for bleed,
		// and 4 for any nonzero accel; slots 0, 5, 6 and 7 always stay false here.
		bool[] m = new bool[8];
		if (mapModResult.Bleed)
		{
			m[3] = true;
		}
		if (mapModResult.Narrow != 100)
		{
			m[1] = true;
		}
		if (mapModResult.Mirror)
		{
			m[2] = true;
		}
		if (mapModResult.Accel != 0)
		{
			m[4] = true;
		}
		mod.setMod(m);
	}
}
