using UnityEngine;

public enum EFreePlayPage
{
	REGULAR,
	EVENT,
	EXTRA
}

public enum EFreePlaySort
{
	DEFAULT,
	TITLE,
	BPM,
	GENRE,
	LEVEL,
	SCORE,
	MISS,
}

public enum EMapNoteType
{
	NORMAL,
	CHAIN,
	HOLD,
	SUB,
	BAR,
}

public enum EMapLevelName
{
	BASIC,
	NORMAL,
	HARD,
	MEGA,
	GIGA,
	TERA,
	TECH,
}

public enum ENoteHitGrade
{
	PERFECT,
	GOOD,
	MISS,
	NO,
}

public interface INote
{
	CMapNoteAsset m_noteAsset { get; set; }

	CNoteMovement m_noteMovement { get; }

	bool m_noteDetection { get; }

	void updateNoteTime (double time);

	bool noteHit (Touch touch, ENoteHitGrade grade);

	void destroy ();
}
