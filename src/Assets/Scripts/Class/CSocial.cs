using UnityEngine;

public class CSocial {

    static public CSocial g_instance = new CSocial();

    public void reportAchievement(string achievementID)
    {
        CGooglePlayGameMgr.getPlayGamesPlatform().ReportProgress(achievementID, 100.0, delegate(bool success) { });
    }
}
