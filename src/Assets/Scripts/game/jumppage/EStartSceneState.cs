/// <summary>
/// Names the start scene's screens: title, settings and credits.
/// </summary>
public enum EStartSceneState
{
	TITLE,
	SETTING,
	CREDIT,
}
