// Stand-in for the maker's servers that the game reaches by URL: one small HTTP server on 127.0.0.1 (a free port chosen
// at start) serving the asset-bundle server's version file, manifest and bundles, generated from the game's song and
// avatar lists (every cover, preview, map and avatar they name is a bundle holding one blank asset of that name); the code
// server, which refuses every code (a code unlocks purchases); the news server's announcement rows, with blank images.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

public static class LocalServers
{
    public const string BUNDLE_VERSION = "1";

    private static string sUrl;
    private static Dictionary<string, string> sBundles;

    /// <summary>The servers' base URL ("http://127.0.0.1:port/"); the first use starts them.</summary>
    public static string Url
    {
        get
        {
            if (sUrl == null)
                start();
            return sUrl;
        }
    }

    private static void start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        sUrl = "http://127.0.0.1:" + port + "/";
        bundleList();
        new Thread(() =>
        {
            while (listener.IsListening)
                serve(listener.GetContext());
        }) { IsBackground = true }.Start();
    }

    private static void serve(HttpListenerContext c)
    {
        string path = c.Request.Url.AbsolutePath;
        string body = null;
        string bundles = "/bundles/" + BUNDLE_VERSION + "/";
        if (path == "/bundles/version")
            body = new JsonObject { ["version"] = BUNDLE_VERSION }.ToJsonString();
        else if (path == bundles + "manifest.json")
        {
            JsonObject manifest = new JsonObject();
            foreach (string name in bundleList().Keys)
                manifest[name] = new JsonArray();
            body = manifest.ToJsonString();
        }
        else if (path.StartsWith(bundles))
            bundleList().TryGetValue(path.Substring(bundles.Length), out body);
        else if (path == "/code/entry" || path == "/code/commit")
            body = new JsonObject { ["error"] = "Code Invalid" }.ToJsonString();
        else if (path == "/news")
            body = new JsonArray(new JsonObject { ["message"] = "Welcome to Dynamix!", ["url"] = sUrl + "news/welcome", ["image"] = sUrl + "news/welcome.png" },
                                 new JsonObject { ["message"] = "Server maintenance on Monday", ["url"] = "", ["image"] = "" }).ToJsonString();
        else if (path == "/news/welcome.png")
            body = "";
        c.Response.StatusCode = body == null ? 404 : 200;
        byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
        c.Response.Close();
    }

    // Bundle name (lower case) -> the bundle's text: { "asset name": {} }.
    private static Dictionary<string, string> bundleList()
    {
        if (sBundles != null)
            return sBundles;
        Dictionary<string, string> list = new Dictionary<string, string>();
        List<string> ids = new List<string>();
        foreach (JsonNode song in JsonNode.Parse(Resources.Load<TextAsset>("_songList").text)["m_list"]["Songs"].AsArray())
        {
            ids.Add((string)song["Cover"]["id"]);
            ids.Add((string)song["PreviewAudio"]["id"]);
            foreach (JsonNode map in song["Maps"].AsArray())
                ids.Add((string)map["id"]);
        }
        foreach (JsonNode avator in JsonNode.Parse(Resources.Load<TextAsset>("_avatorList").text)["avators"].AsArray())
            ids.Add((string)avator["id"]);
        foreach (string id in ids)
            list[id.ToLower()] = new JsonObject { [id] = new JsonObject() }.ToJsonString();
        return sBundles = list;
    }
}
