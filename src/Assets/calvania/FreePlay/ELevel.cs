// The level names as the song list's value column shows them: NONE is the first level, shown as "CASUAL".
public static class ELevel
{
    public const EMapLevelName NONE = EMapLevelName.BASIC;
}
