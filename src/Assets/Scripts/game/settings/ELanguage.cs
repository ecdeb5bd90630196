/// <summary>
/// Lists the selectable languages, with none as the first, default value.
/// </summary>
public enum ELanguage
{
	none,
	en,
	zh_tw,
	jp,
}
