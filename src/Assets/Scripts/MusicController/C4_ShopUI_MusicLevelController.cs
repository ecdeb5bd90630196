/*
 * Drives five difficulty markers in the shop music UI by writing each marker's state field; each
 * marker redraws itself from that field every frame. setEventMusicAvailableLevel only ever writes
 * NotExist, and only for levels flagged unavailable, leaving the others untouched.
 * setEventMusicCurrentLevel writes all five states for each of the five listed levels. So when
 * both are called, the current-level call must come first, or it replaces any NotExist marks set
 * before it.
 */
using UnityEngine;

public class C4_ShopUI_MusicLevelController : MonoBehaviour {

	public C4_ShopUI_MusicLevelPrefabControl casual;
	public C4_ShopUI_MusicLevelPrefabControl normal;
	public C4_ShopUI_MusicLevelPrefabControl hard;
	public C4_ShopUI_MusicLevelPrefabControl mega;
	public C4_ShopUI_MusicLevelPrefabControl giga;

	/// <summary>
	/// Only false flags have an effect: a true flag does not restore a marker already set to
	/// NotExist, so passing all true changes nothing.
	/// </summary>
	public void setEventMusicAvailableLevel(bool isCasualAvailable, bool isNormalAvailable, bool isHardAvailable, bool isMegaAvailable, bool isGigaAvailable)
	{
		if(!isCasualAvailable)
		{
			casual.state = C4_ShopUI_MusicLevelPrefabControl.State.NotExist;
		}
		if(!isNormalAvailable)
		{
			normal.state = C4_ShopUI_MusicLevelPrefabControl.State.NotExist;
		}
		if(!isHardAvailable)
		{
			hard.state = C4_ShopUI_MusicLevelPrefabControl.State.NotExist;
		}
		if(!isMegaAvailable)
		{
			mega.state = C4_ShopUI_MusicLevelPrefabControl.State.NotExist;
		}
		if(!isGigaAvailable)
		{
			giga.state = C4_ShopUI_MusicLevelPrefabControl.State.NotExist;
		}
	}

	/// <summary>
	/// Levels below the current one become Passed, the current one Current, and those above it
	/// Locked. For example, Hard gives Passed, Passed, Current, Locked, Locked. A value outside the
	/// five cases reaches default and leaves every state as it was.
	/// </summary>
	public void setEventMusicCurrentLevel(C4_ShopUI_MusicDataScriptableObject.PlayerCurrentPlayingLevel currentLevel)
	{
		switch(currentLevel)
		{
		case C4_ShopUI_MusicDataScriptableObject.PlayerCurrentPlayingLevel.Casual:
		{
			casual.state = C4_ShopUI_MusicLevelPrefabControl.State.Current;
			normal.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			hard.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			mega.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			giga.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			break;
		}
		case C4_ShopUI_MusicDataScriptableObject.PlayerCurrentPlayingLevel.Normal:
		{
			casual.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			normal.state = C4_ShopUI_MusicLevelPrefabControl.State.Current;
			hard.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			mega.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			giga.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			break;
		}
		case C4_ShopUI_MusicDataScriptableObject.PlayerCurrentPlayingLevel.Hard:
		{
			casual.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			normal.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			hard.state = C4_ShopUI_MusicLevelPrefabControl.State.Current;
			mega.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			giga.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			break;
		}
		case C4_ShopUI_MusicDataScriptableObject.PlayerCurrentPlayingLevel.Mega:
		{
			casual.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			normal.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			hard.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			mega.state = C4_ShopUI_MusicLevelPrefabControl.State.Current;
			giga.state = C4_ShopUI_MusicLevelPrefabControl.State.Locked;
			break;
		}
		case C4_ShopUI_MusicDataScriptableObject.PlayerCurrentPlayingLevel.Giga:
		{
			casual.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			normal.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			hard.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			mega.state = C4_ShopUI_MusicLevelPrefabControl.State.Passed;
			giga.state = C4_ShopUI_MusicLevelPrefabControl.State.Current;
			break;
		}
		default:
			break;
		}
	}
}
