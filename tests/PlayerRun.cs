/*
 * Each PlayScene call starts Player.dll under dotnet as its own process and passes the data folder
 * through DYNAMIX_DATA. It writes the commands to the process's input one per line, closes the
 * input and waits up to 120000 ms. All calls on one instance share the folder, and Dispose deletes
 * it. The assembly attribute makes the tests run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the player as a player does: a fresh process, a data folder, typed commands; gives back what it printed.</summary>
public sealed class PlayerRun : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "dnx-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>The device's serial number (DYNAMIX_DEVICE); null for the fixed one.</summary>
    public string Device;

    public PlayerRun() { Directory.CreateDirectory(Data); }

    public string Play(params string[] commands) { return PlayScene(null, commands); }

    public string PlayScene(string scene, params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + (scene == null ? "" : " " + scene))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["DYNAMIX_DATA"] = Data;
        if (Device != null) info.Environment["DYNAMIX_DEVICE"] = Device;
        using (Process p = Process.Start(info))
        {
            // Both pipes are being read before any command is written, so the process cannot stall
            // on a full output buffer while the test waits for it.
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (string c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.Close();
            // 120000 ms is two minutes; a process still running by then fails the test.
            Assert.True(p.WaitForExit(120000), "the player did not end");
            // All of the output comes first, then all of the errors; the two are joined, not
            // interleaved.
            return output.Result + err.Result;
        }
    }

    public string File(string relative) { return Path.Combine(Data, relative); }

    /// <summary>
    /// An IOException during the delete is swallowed, so the folder can be left behind.
    /// </summary>
    public void Dispose() { try { Directory.Delete(Data, true); } catch (IOException) { } }
}
