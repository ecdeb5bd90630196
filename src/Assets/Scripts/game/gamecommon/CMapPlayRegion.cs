/*
 * Declares the enumerations for a play region's side and its type; a default type value is NONE.
 */
using UnityEngine;

public enum EMapPlayRegionSide
{
	LEFT,
	RIGHT,
	CENTER,
}

public enum EMapPlayRegionType
{
	NONE,
	MIXER,
	PAD,
}
