using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Playing a map, started as song select starts it (`MapPlayer <map> [mods]`), driven as a player would.
public class MapPlayerTests
{
    const string Result = "MapPlayer/ResultScreen(Clone)";

    // The number a CNumberView at that path shows (its active digits, in reading order).
    static string Number(string output, string path)
    {
        return string.Concat(Regex.Matches(output, "^" + Regex.Escape(path) + @"/d\d+ .*?sprite=([^\s\]]+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void AutoPlayJudgesEveryNotePerfectShowsTheGradeAndSavesNoHighScore()
    {
        using (var run = new PlayerRun())
        {
            string output = run.PlayScene("MapPlayer _map_song1_normal auto", "wait 185", "tree MapPlayer", "wait 250", "tree " + Result);

            Assert.Contains("MapPlayer/Center/Piano/PianoHold(Clone)", output);
            Assert.Contains("MapPlayer/Left/Pad(Clone)/PadHold(Clone)", output);
            Assert.Contains("MapPlayer/Right/Mixer(Clone)/MixerChain(Clone)", output);
            Assert.Contains("MapPlayer/Grade/Grade1/Wrap/PERFECT (", output);
            Assert.DoesNotContain("/Wrap/MISS (", output);
            Assert.Contains(Result + "/Grade/Grade_O(Clone)", output);
            Assert.Equal("1000000", Number(output, Result + "/Score"));
            Assert.Equal("9", Number(output, Result + "/Perfect"));
            Assert.Equal("0", Number(output, Result + "/Miss"));
            Assert.Equal("9", Number(output, Result + "/Combo"));
            Assert.Equal("0", Number(output, Result + "/BestScore"));
            Assert.False(File.Exists(run.File("Save/save.save")));
        }
    }
}
