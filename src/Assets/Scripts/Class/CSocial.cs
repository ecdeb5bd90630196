/*
 * Wraps the Google Play Games calls for achievements, leaderboards and scores, looking each map's
 * leaderboard ID up in the _leaderBoardList package; a map with no entry has no leaderboard.
 */
using UnityEngine;

public class CSocial {

    /// <summary>
    /// One shared instance, made when the class is first used.
    /// </summary>
    static public CSocial g_instance = new CSocial();

    public void reportAchievement(string achievementID)
    {
        // Reporting 100 percent unlocks the achievement; the callback ignores whether it worked.
        CGooglePlayGameMgr.getPlayGamesPlatform().ReportProgress(achievementID, 100.0, delegate(bool success) { });
    }

    // The maps' leaderboards, as the leaderboard list names them.
    public bool isLeaderBoardAvailable(string mapID)
    {
        return getLeaderBoardID(mapID) != null;
    }

    public void openLeaderBoard(string mapID)
    {
        CGooglePlayGameMgr.getPlayGamesPlatform().ShowLeaderboardUI(getLeaderBoardID(mapID));
    }

    public void openAchievements()
    {
        CGooglePlayGameMgr.getPlayGamesPlatform().ShowAchievementsUI();
    }

    string getLeaderBoardID(string mapID)
    {
        CGooglePlayGameLeaderBoardList list = CLoadPkgMgr.get<CGooglePlayGameLeaderBoardList>("_leaderBoardList");
        if (list != null)
        {
            // Linear search in which the first matching item wins; null comes back both when the
            // list doesn't load and when no item matches.
            foreach (CGooglePlayGameLeaderBoardList.listMapItem item in list.m_list)
            {
                if (item.m_mapID == mapID)
                {
                    return item.m_LeaderBoardID;
                }
            }
        }
        return null;
    }

    // A finished game reports the achievement of the grade it reached (S, CHI, PSI, OMEGA).
    public void checkGameAchievement(CMapPlayer player)
    {
        EGameGrade grade = CGameSetting.getGrade(player.m_score);
        // Grades A to F report nothing.
        if (grade == EGameGrade.S) reportAchievement(com.ixritro.dynamix.achievement_s);
        else if (grade == EGameGrade.X) reportAchievement(com.ixritro.dynamix.achievement_chi);
        else if (grade == EGameGrade.Y) reportAchievement(com.ixritro.dynamix.achievement_psi);
        else if (grade == EGameGrade.O) reportAchievement(com.ixritro.dynamix.achievement_omega);
    }

    public void submitScoreToLeaderBoard(string mapID, int score, System.Action<bool> callback)
    {
        // Without a leaderboard the callback gets false at once and the platform is not called.
        if (!isLeaderBoardAvailable(mapID)) { callback(false); return; }
        CGooglePlayGameMgr.getPlayGamesPlatform().ReportScore(score, getLeaderBoardID(mapID), callback);
    }
}
