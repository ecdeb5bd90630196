// Stand-in for the Google Play Games plug-in's PlayGamesPlatform and PlayGamesLocalUser: signs in a local user.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform sInstance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                    InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                return sInstance;
            }
        }

        private readonly PlayGamesClientConfiguration mConfig;
        private readonly PlayGamesLocalUser mLocalUser;
        private ISavedGameClient mSavedGame;

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            mConfig = config;
            mLocalUser = new PlayGamesLocalUser();
        }

        // The first configuration stays, as does the signed-in user.
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            if (sInstance == null)
                sInstance = new PlayGamesPlatform(config);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return mLocalUser; }
        }

        // Null while nobody is signed in or saved games were not enabled.
        public ISavedGameClient SavedGame
        {
            get
            {
                if (!mLocalUser.authenticated || !mConfig.IsSavedGamesEnabled)
                    return null;
                if (mSavedGame == null || ((FileSavedGameClient)mSavedGame).UserId != mLocalUser.id)
                    mSavedGame = new FileSavedGameClient(mLocalUser.id);
                return mSavedGame;
            }
        }

        public string GetUserId()
        {
            return mLocalUser.authenticated ? mLocalUser.id : "0";
        }

        public void SignOut()
        {
            mLocalUser.SignOut();
            mSavedGame = null;
        }

        // A fresh one-time code for the signed-in user, as the game's server would exchange.
        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            if (!mLocalUser.authenticated)
            {
                callback(CommonStatusCodes.SignInRequired, null);
                return;
            }
            callback(CommonStatusCodes.Success, Guid.NewGuid().ToString("N"));
        }

        // Achievements are only reported while signed in; the report is logged.
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = mLocalUser.authenticated;
            if (ok)
                Debug.Log("[Play Games] achievement " + achievementID + " " + progress + "%");
            callback(ok);
        }

        /// <summary>
        /// These two only log the request, while the real plug-in opens its leaderboard and
        /// achievements screens.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId) { Debug.Log("[Play Games] leaderboard " + leaderboardId); }
        public void ShowAchievementsUI() { Debug.Log("[Play Games] achievements"); }

        // Scores are only reported while signed in; the report is logged.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = mLocalUser.authenticated;
            if (ok)
                Debug.Log("[Play Games] score " + score + " on " + board);
            callback(ok);
        }

        internal static void Log(string msg)
        {
            if (DebugLogEnabled)
                Debug.Log("[Play Games] " + msg);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private bool mAuthenticated;
        private string mId;

        public bool authenticated
        {
            get { return mAuthenticated; }
        }

        internal string id
        {
            get { return mId; }
        }

        // Signs in this machine's user; the account id is made once and kept under the data folder.
        public void Authenticate(Action<bool> callback)
        {
            // Shows no sign-in screen and cannot fail or be cancelled, so the callback always gets
            // true, while the real plug-in can report failure.
            string dir = Path.Combine(Application.persistentDataPath, "GooglePlayGames");
            string file = Path.Combine(dir, "account");
            Directory.CreateDirectory(dir);
            if (!File.Exists(file))
                File.WriteAllText(file, "g" + (Guid.NewGuid().GetHashCode() & 0x7fffffff).ToString("D10"));
            mId = File.ReadAllText(file).Trim();
            mAuthenticated = true;
            PlayGamesPlatform.Log("signed in " + mId);
            if (callback != null)
                callback(true);
        }

        internal void SignOut()
        {
            mAuthenticated = false;
            PlayGamesPlatform.Log("signed out");
        }
    }
}
