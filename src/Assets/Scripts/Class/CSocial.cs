using UnityEngine;

public class CSocial {

    static public CSocial g_instance = new CSocial();

    public void reportAchievement(string achievementID)
    {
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
}
