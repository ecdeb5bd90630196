using UnityEngine;

public class CSocial {

    static public CSocial g_instance = new CSocial();

    public void reportAchievement(string achievementID)
    {
        CGooglePlayGameMgr.getPlayGamesPlatform().ReportProgress(achievementID, 100.0, delegate(bool success) { });
    }

    // A finished game reports the achievement of the grade it reached (S, CHI, PSI, OMEGA).
    public void checkGameAchievement(CMapPlayer player)
    {
        EGameGrade grade = CGameSetting.getGrade(player.m_score);
        if (grade == EGameGrade.S) reportAchievement(com.ixritro.dynamix.achievement_s);
        else if (grade == EGameGrade.X) reportAchievement(com.ixritro.dynamix.achievement_chi);
        else if (grade == EGameGrade.Y) reportAchievement(com.ixritro.dynamix.achievement_psi);
        else if (grade == EGameGrade.O) reportAchievement(com.ixritro.dynamix.achievement_omega);
    }

    // The maps with a leaderboard are those that the _leaderBoardList data names.
    string leaderBoardID(string mapID)
    {
        CGooglePlayGameLeaderBoardList list = CLoadPkgMgr.get<CGooglePlayGameLeaderBoardList>("_leaderBoardList");
        if (list == null) return null;
        CGooglePlayGameLeaderBoardList.listMapItem item = list.m_list.Find(i => i.m_mapID == mapID);
        return item == null ? null : item.m_LeaderBoardID;
    }

    public bool isLeaderBoardAvailable(string mapID)
    {
        return leaderBoardID(mapID) != null;
    }

    public void submitScoreToLeaderBoard(string mapID, int score, System.Action<bool> callback)
    {
        if (!isLeaderBoardAvailable(mapID)) { callback(false); return; }
        CGooglePlayGameMgr.getPlayGamesPlatform().ReportScore(score, leaderBoardID(mapID), callback);
    }
}
