using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The game in this process, for the rules the jobs rest on: the Prepare scene built as the player builds it,
/// over one data folder for the whole test run (the save paths are fixed when first read), emptied for each test.</summary>
public static class InGame
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "dnx-ingame-" + Guid.NewGuid().ToString("N"));

    static InGame() { Environment.SetEnvironmentVariable("DYNAMIX_DATA", Data); }

    public static void Start()
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        Fresh();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Prepare");
        Engine.Frame();
    }

    /// <summary>Starts at a scene as the player does when named: Prepare's global part first; `device` fills the emptied data folder.</summary>
    public static void StartAt(string scene, Action device = null)
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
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
        typeof(CLoadScene).GetField("sceneToLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, string.Empty);
    }

    /// <summary>Types the player's commands (README), running the frames that each takes, as the player's loop does.</summary>
    public static void Type(params string[] commands)
    {
        var c = new Commands();
        foreach (string line in commands)
            for (c.Run(line); !c.Idle; c.FramePassed()) Engine.Frames(1);
    }

    public static string File(string relative) { return Path.Combine(Data, relative); }
}
