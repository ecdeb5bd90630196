using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The game in this process, for the rules the jobs rest on: the Prepare scene built as the player builds it,
/// over one data folder for the whole test run (the save paths are fixed when first read), emptied for each test.</summary>
public static class InGame
{
    /// <summary>
    /// One folder per test process, unique by a GUID in "N" form (32 hex digits, no dashes), so
    /// runs side by side never share saves.
    /// </summary>
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "dnx-ingame-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The static constructor runs before Data or any method is first used, so the game sees
    /// DYNAMIX_DATA before it first reads its save paths.
    /// </summary>
    static InGame() { Environment.SetEnvironmentVariable("DYNAMIX_DATA", Data); }

    public static void Start()
    {
        // Directory.Delete throws on a missing folder, hence the check; recursive delete empties
        // it of everything an earlier test left.
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        Fresh();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Prepare");
        // A scene given to LoadScene loads at the next frame, so one frame is run before the test
        // looks at it.
        Engine.Frame();
    }

    /// <summary>Starts at a scene as the player does when named: Prepare's global part first; `device` fills the emptied data folder.</summary>
    public static void StartAt(string scene, Action device = null)
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        // The device's files are written after the folder is emptied and before the engine is
        // reset, so the starting scene reads them.
        if (device != null) device();
        Fresh();
        Scenes.RegisterAll();
        Scenes.StartAt(scene);
        Engine.Frame();
    }

    // A fresh program: the engine forgets everything, and a scene load that an earlier test left half done is forgotten too.
    static void Fresh()
    {
        Engine.Reset();
        // Reached by reflection as a private static field; if the field is renamed, GetField
        // returns null and this line throws.
        typeof(CLoadScene).GetField("sceneToLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, string.Empty);
    }

    /// <summary>Types the player's commands (README), running the frames that each takes, as the player's loop does.</summary>
    public static void Type(params string[] commands)
    {
        var c = new Commands();
        foreach (string line in commands)
            for (c.Run(line); !c.Idle; c.FramePassed()) Engine.Frames(1);
    }

    /// <summary>
    /// This name hides System.IO.File inside the class, so file calls here must be written in full.
    /// </summary>
    public static string File(string relative) { return Path.Combine(Data, relative); }

    /// <summary>A save that got what it holds the game's way, left in Data and in the engine: bits and a package as store purchase
    /// records written as the store writes them (the save's replay turns them into bits and packages), exp as a play adds it,
    /// then items bought with bits as the shop buys them.</summary>
    public static void Seed(int bits, string package = null, int exp = 0, params string[] items)
    {
        // Seeding starts over, so the data folder and engine hold only what follows.
        Start();
        var mgr = new CSaveMgr<CSaveFactory2.SaveData>(new CSaveFactory2());
        // A bits record carries the amount as its content, at no cost and already finished, under
        // a fixed SKU.
        Record(mgr.saveData, EShopType.GOOGLE_PLAY, EShopItemType.BITS, bits.ToString(), 0, true, "order_bits", "bits_1000");
        if (package != null)
            Record(mgr.saveData, EShopType.GOOGLE_PLAY, EShopItemType.PACKAGE, package, 0, true, "order_" + package, CGameSetting.getPackageMap(package).sku);
        mgr.Save();
        // Saved first and then loaded by the game's own manager, whose load replays the records
        // into bits and packages.
        CGlobalMgr.SaveMgr.Load();
        if (exp > 0) CPlayerInfo.addExp(exp);
        // Each purchase must succeed; the item name is the failure message.
        foreach (string item in items) CShopMgr.PurchaseItemInternal(item, ok => Xunit.Assert.True(ok, item));
    }

    /// <summary>Adds a purchase record to a save (its SKU is the content unless named).</summary>
    public static void Record(CSaveFactory2.SaveData sd, EShopType shop, EShopItemType item, string content, int cost, bool finished, string order, string sku = null)
    {
        CSaveFactory2.PurchaseRecord r = sd.PlayerInfo.PurchaseRecord.MakeRecord();
        r.ShopType = shop; r.ItemType = item; r.Content = content; r.Cost = cost; r.Finished = finished;
        r.ItemSku = sku ?? content; r.OrderID = order;
        sd.PlayerInfo.PurchaseRecord.Add(r);
    }

    /// <summary>Copies a save from one data folder into another (a device's).</summary>
    public static void CopySave(string from, string to)
    {
        Directory.CreateDirectory(Path.Combine(to, "Save"));
        // Only the files directly under Save are copied, overwriting any of the same name.
        foreach (string f in Directory.GetFiles(Path.Combine(from, "Save"))) System.IO.File.Copy(f, Path.Combine(to, "Save", Path.GetFileName(f)), true);
    }
}
