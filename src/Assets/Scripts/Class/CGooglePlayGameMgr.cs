/*
 * Runs Google Play Games sign-in and sign-out through Unity's Social API and keeps the local save
 * matched to the signed-in account. SetUp activates the platform, and Authenticate and Logout both
 * call it. Authenticate reuses an existing session or starts a new sign-in. If the account
 * changed, it swaps the local save and may then load through NetworkSave. Logout writes the save
 * remotely before signing out. Results reach callers only through the bool callback, while
 * CUILayer message boxes show progress.
 */
using UnityEngine;

public class CGooglePlayGameMgr : MonoBehaviour {

    /// <summary>
    /// Must run before the other members: Activate makes this platform Social.Active, which
    /// getPlayGamesPlatform casts and isAuthenticated reads; saved games are enabled in the
    /// configuration.
    /// </summary>
    static public void SetUp()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
    }

    static public GooglePlayGames.PlayGamesLocalUser GetUser()
    {
        if (isAuthenticated())
        {
            return (GooglePlayGames.PlayGamesLocalUser)Social.localUser;
        }
        return null;
    }

    static public bool isAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    /// <summary>
    /// act gets false at once when offline, otherwise true only if the user ends up signed out;
    /// blocked only decides whether the offline error box appears.
    /// </summary>
    static public void Logout(System.Action<bool> act, bool blocked)
    {
        if (!CNetwork.isNetworkConnected())
        {
            if (blocked)
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_network_error"));
            }
            
            act(false);
            return;
        }

        CUI_MessageBox mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_wait_gpg_logouting"));

        // Sign-out happens in the save callback whatever ENetworkSaveResult comes back, so a
        // failed remote write does not stop the logout.
        CGlobalMgr.NetworkSave.Save(ENetworkSource.REMOTE, ENetworkSaveAction.WRITE_BLOCK, true, delegate(ENetworkSaveResult res)
            {
                getPlayGamesPlatform().SignOut();
                act(!isAuthenticated());
                mb.Dismiss();
                SetUp();
            });
    }

    static public void Authenticate(System.Action<bool> act, bool blocked, bool loadSave)
    {
        SetUp();

        // Offline fails only without a session; an already authenticated user continues offline
        // straight into afterAuthenticate.
        if (!CNetwork.isNetworkConnected() && !isAuthenticated()) {
            if (blocked)
            {
                 CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_network_error"));
            }
            
            act(false);
            return;
        }

        CUI_MessageBox mb = null;
        if (blocked)
        {
            mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_wait_gpg_logining"));
        }
        

        System.Action<bool> afterAuthenticate = delegate(bool authenticated)
        {
            if (!authenticated)
            {
                act(false);
                if (mb != null) mb.Dismiss();
                return;
            }

            bool willLoad = false;

            if (loadSave)
            {
                willLoad = true;
            }

            // Account switch: if the save belongs to some account (googleId is not NO_ID) that
            // differs from the signed-in id, the cookie is reset, current data is saved under the
            // old id, and the new id's save is loaded or renewed. A switch forces a load even when
            // loadSave is false.
            if (CGlobalMgr.SaveMgr.saveData.LocalData.googleId != CGlobalMgr.SaveMgr.saveData.LocalData.NO_ID)
            {
                string newId = getPlayGamesPlatform().GetUserId();
                if (CGlobalMgr.SaveMgr.saveData.LocalData.googleId != newId)
                {
                    CGlobalMgr.Server.ResetCookie();
                    willLoad = true;
                    CGlobalMgr.SaveMgr.Save(CGlobalMgr.SaveMgr.saveData.LocalData.googleId);
                    if (CGlobalMgr.SaveMgr.exist(newId))
                    {
                        CGlobalMgr.SaveMgr.Load(newId);
                        CGlobalMgr.SaveMgr.Save();

                    }
                    else
                    {
                        CGlobalMgr.SaveMgr.Renew();
                        CGlobalMgr.SaveMgr.Save();
                    }
                }
            }

            if (willLoad)
            {

                // Blocked: act is true only when the read returns SUCCEED. Unblocked: a deferred
                // read starts with no callback and act reports success before it finishes.
                if (blocked)
                {
                    if (mb != null)
                        mb.setText(CMultiLangMgr.getString("_wait_gpg_syncing_save"));

                    Debug.Log("Start Load");

                    CGlobalMgr.NetworkSave.Load(ENetworkSource.LOCAL_OR_REMOTE, ENetworkSaveAction.READ, true, delegate(ENetworkSaveResult res)
                    {
                        Debug.Log("Load: " + res);

                        if (res == ENetworkSaveResult.SUCCEED)
                        {
                            act(true);

                        }
                        else
                        {
                            act(false);
                        }

                        if (mb != null)
                            mb.Dismiss();
                    });

                    
                }
                else
                {
                    CGlobalMgr.NetworkSave.Load(ENetworkSource.LOCAL_OR_REMOTE, ENetworkSaveAction.READ_DEFER, false, null);
                    act(authenticated);
                    if (mb != null)
                        mb.Dismiss();
                }
            }
            else
            {
                act(authenticated);
                if (mb != null)
                    mb.Dismiss();
            }
        };

        if (isAuthenticated())
        {
            afterAuthenticate(true);
        }
        else
        {
            Social.localUser.Authenticate(afterAuthenticate);
        }
    }

    static public GooglePlayGames.PlayGamesPlatform getPlayGamesPlatform()
    {
        return (GooglePlayGames.PlayGamesPlatform)Social.Active;
    }
}
