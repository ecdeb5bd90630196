// The start: builds the first scene, runs the frame loop at 60 frames a second and turns typed commands
// (one a line on standard input) into the host's input. End of input, or `quit`, ends the program.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        string first = args.Length > 0 ? args[0] : "Prepare";
        if (first == "Shop") Scenes.OpenShop(args.Length > 1 ? args[1] : null);
        else if (first != "Prepare") Scenes.StartAt(first);
        else SceneManager.LoadScene(first, LoadSceneMode.Additive);

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var commands = new Commands();
        while (!Engine.quitRequested)
        {
            if (commands.Idle)
            {
                while (lines.TryTake(out string line))
                {
                    if (!commands.Run(line)) return 0;
                    if (!commands.Idle) break;
                }
                if (commands.Idle && lines.IsCompleted && lines.Count == 0) break;
            }
            Engine.Frames(1);
            commands.FramePassed();
        }
        return 0;
    }
}
