/*
 * Declares the enumerations for map note types, map level names and note hit grades.
 */
using UnityEngine;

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
