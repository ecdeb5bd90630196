// Stand-in for the maker's C4ID account server: creates accounts, logs in, issues tokens; accounts kept in Servers/c4id.json under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class C4ID : MonoBehaviour
{
    public enum UserType { Gen, AcPw, GoogleID }

    public class GetNewUser_Result { public string err; public string username; public string password; }
    public class GetNewUserGoogleId_Result { public string err; }
    public class GetToken_Result { public string err; public string userid; public string token; }

    private const string UNAUTHORIZED = "401 Unauthorized";

    private class Account
    {
        public string userid;
        public string username;
        public string password;
        public string googleId;
        public string token;
    }

    // The session cookie: the user id logged in from this client, or null.
    private string mSession;

    private static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true };

    private static string storePath
    {
        get { return Path.Combine(Application.persistentDataPath, "Servers", "c4id.json"); }
    }

    private static List<Account> load()
    {
        if (!File.Exists(storePath))
            return new List<Account>();
        return JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(storePath), sJson);
    }

    private static void store(List<Account> accounts)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(storePath));
        File.WriteAllText(storePath, JsonSerializer.Serialize(accounts, sJson));
    }

    private static string newSecret()
    {
        return Guid.NewGuid().ToString("N");
    }

    // Used by CDynamixServer to check a token this server issued.
    internal static bool CheckToken(string userid, string token)
    {
        if (string.IsNullOrEmpty(userid) || string.IsNullOrEmpty(token))
            return false;
        return load().Exists(a => a.userid == userid && a.token == token);
    }

    public void ResetCookie()
    {
        mSession = null;
    }

    // A new account with generated credentials.
    public void GetNewUser(Action<GetNewUser_Result> cb)
    {
        List<Account> accounts = load();
        Account a = new Account { userid = newSecret(), username = "gen_" + newSecret().Substring(0, 12), password = newSecret() };
        accounts.Add(a);
        store(accounts);
        cb(new GetNewUser_Result { username = a.username, password = a.password });
    }

    // A new account signed in by Google Play, unless that Google id has one already.
    public void GetNewUserGoogleId(string googleId, string code, Action<GetNewUserGoogleId_Result> cb)
    {
        if (string.IsNullOrEmpty(googleId) || string.IsNullOrEmpty(code))
        {
            cb(new GetNewUserGoogleId_Result { err = "400 Bad Request" });
            return;
        }
        List<Account> accounts = load();
        if (!accounts.Exists(a => a.googleId == googleId))
        {
            accounts.Add(new Account { userid = newSecret(), googleId = googleId });
            store(accounts);
        }
        cb(new GetNewUserGoogleId_Result());
    }

    // Gen and AcPw log in by account and password, GoogleID by Google id and a server auth code.
    public void Login(UserType type, string ac, string pw, Action<string, bool> cb)
    {
        Account found = null;
        if (!string.IsNullOrEmpty(ac) && !string.IsNullOrEmpty(pw))
        {
            if (type == UserType.GoogleID)
                found = load().Find(a => a.googleId == ac);
            else
                found = load().Find(a => a.username == ac && a.password == pw);
        }
        mSession = found == null ? null : found.userid;
        cb(null, found != null);
    }

    // A new token for the logged-in account; the previous one stops working.
    public void GetToken(Action<GetToken_Result> cb)
    {
        List<Account> accounts = load();
        Account a = accounts.Find(x => x.userid == mSession);
        if (a == null)
        {
            cb(new GetToken_Result { err = UNAUTHORIZED });
            return;
        }
        a.token = newSecret();
        store(accounts);
        cb(new GetToken_Result { userid = a.userid, token = a.token });
    }

    // Binds a Google id to the logged-in account.
    public void BindGooglePlay(string googleId, string code, Action<string> cb)
    {
        List<Account> accounts = load();
        Account a = accounts.Find(x => x.userid == mSession);
        if (a == null)
        {
            cb(UNAUTHORIZED);
            return;
        }
        if (string.IsNullOrEmpty(googleId) || string.IsNullOrEmpty(code))
        {
            cb("400 Bad Request");
            return;
        }
        if (accounts.Exists(x => x.googleId == googleId && x != a))
        {
            cb("409 Google id already bound");
            return;
        }
        a.googleId = googleId;
        store(accounts);
        cb(null);
    }

    public void Logout(Action<string> cb)
    {
        mSession = null;
        cb(null);
    }
}
