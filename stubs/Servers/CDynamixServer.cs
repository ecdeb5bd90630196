// Stand-in for the maker's Dynamix game server: keeps each user's records and player info in Servers/dynamix/<user id>.json under the data folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

public class CDynamixServer : MonoBehaviour
{
    public class UploadRecord_Result { public string err; public byte[] data; }

    private const string UNAUTHORIZED = "401 Unauthorized";

    // The session cookie: the C4ID user id logged in from this client, or null.
    private string mSession;

    private static string userPath(string userid)
    {
        return Path.Combine(Application.persistentDataPath, "Servers", "dynamix", userid + ".json");
    }

    private static JsonObject load(string userid)
    {
        string path = userPath(userid);
        JsonObject user = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
        if (user["maps"] == null) user["maps"] = new JsonArray();
        if (user["player"] == null) user["player"] = new JsonObject { ["rank"] = 0, ["exp"] = 0, ["purchaseRecord"] = new JsonArray() };
        return user;
    }

    private static void store(string userid, JsonObject user)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(userPath(userid)));
        File.WriteAllText(userPath(userid), user.ToJsonString());
    }

    // The client's payloads are gzip-compressed UTF-8 JSON, as are the answers.
    private static JsonObject unzip(byte[] data)
    {
        using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        using (StreamReader r = new StreamReader(gz, Encoding.UTF8))
            return JsonNode.Parse(r.ReadToEnd()).AsObject();
    }

    private static byte[] zip(JsonNode json)
    {
        MemoryStream ms = new MemoryStream();
        using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToJsonString());
            gz.Write(bytes, 0, bytes.Length);
        }
        return ms.ToArray();
    }

    public void ResetCookie()
    {
        mSession = null;
    }

    // Logs in with the id and token that C4ID issued.
    public void Login(string id, string token, Action<string, bool> cb)
    {
        bool ok = C4ID.CheckToken(id, token);
        mSession = ok ? id : null;
        cb(null, ok);
    }

    public void Logout(Action<string> cb)
    {
        mSession = null;
        cb(null);
    }

    // Stores the uploaded maps ({"maps":[...]}), each replacing the stored one of the same id ("i");
    // with getRecord, answers every stored map.
    public void UploadRecord(int version, byte[] records, bool getRecord, Action<UploadRecord_Result> cb)
    {
        if (mSession == null)
        {
            cb(new UploadRecord_Result { err = UNAUTHORIZED });
            return;
        }
        JsonObject user = load(mSession);
        JsonArray maps = user["maps"].AsArray();
        foreach (JsonNode m in unzip(records)["maps"].AsArray())
        {
            string id = (string)m["i"];
            for (int k = maps.Count - 1; k >= 0; k--)
            {
                if ((string)maps[k]["i"] == id)
                    maps.RemoveAt(k);
            }
            maps.Add(m.DeepClone());
        }
        user["version"] = version;
        store(mSession, user);
        cb(new UploadRecord_Result { data = getRecord ? zip(new JsonObject { ["maps"] = maps.DeepClone() }) : null });
    }

    // Keeps the highest rank and experience and every purchase record uploaded;
    // with getRecord, answers the stored player info ({"rank","exp","purchaseRecord":[...]}).
    public void UploadPlayerData(byte[] playerData, bool getRecord, Action<UploadRecord_Result> cb)
    {
        if (mSession == null)
        {
            cb(new UploadRecord_Result { err = UNAUTHORIZED });
            return;
        }
        JsonObject user = load(mSession);
        JsonObject player = user["player"].AsObject();
        JsonObject up = unzip(playerData);
        int rank = (int)up["rank"], exp = (int)up["exp"];
        if (rank > (int)player["rank"] || (rank == (int)player["rank"] && exp > (int)player["exp"]))
        {
            player["rank"] = rank;
            player["exp"] = exp;
        }
        JsonArray stored = player["purchaseRecord"].AsArray();
        foreach (JsonNode pr in up["purchaseRecord"].AsArray())
        {
            bool known = false;
            foreach (JsonNode s in stored)
                known |= JsonNode.DeepEquals(s, pr);
            if (!known)
                stored.Add(pr.DeepClone());
        }
        store(mSession, user);
        cb(new UploadRecord_Result { data = getRecord ? zip(player) : null });
    }
}
