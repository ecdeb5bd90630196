/*
 * Covers the stand-alone map editor in two parts. First, CMapTxtReader turns chart text into
 * notes, checked as one joined string of id, type, time, position, width and linked id. Second,
 * the editor scene is run over a folder holding a settings file and the three chart files. The
 * test makes that folder the current directory for the whole run and restores it afterwards. It
 * then steps the engine while pressing GUI buttons and keys, reading the song's clock and the
 * loaded notes after each step.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-alone map editor: the chart text reader, and the editor playing the chart files of its folder.
public class MapEditorTests
{
    [Fact]
    public void ChartTextReaderReadsNotesChainsHoldsDivisionsAndOffsets()
    {
        // A line starting with // is a comment. Each "#NN:" line is one bar, with
        // semicolon-separated commands such as n, c with a dash-linked chain, h, d and e.
        var notes = CMapTxtReader.Read("// comment\n#01: n 0 30 20; c 48 10 10 - 72 20;\n#02: h 0 30 20 - 48 30 20; d 4; n 1 50 10;\n#03: e 2; n 24/48 20;\n");
        // Times follow the expected string. Bar 1 tick 0 is 1; ticks 48 and 72 of bar 1 are 1.5
        // and 1.75; after d 4 on bar 2, "n 1" is 2.25. Position and width also follow it: "30 20"
        // gives width 2 and position 2, so the width is the second number over 10 and the position
        // is the first number over 10 less half the width. Ids follow the order read, but the list
        // is in time order, which is why 5 comes before the hold's sub-note 4.
        Assert.Equal("0:NORMAL@1/2x2>-1 1:CHAIN@1.5/0.5x1>2 2:CHAIN@1.75/1.5x1>-1 3:HOLD@2/2x2>4 5:NORMAL@2.25/4.5x1>-1 4:SUB@2.5/2x2>-1 6:NORMAL@3/1.5x1>-1",
            string.Join(" ", notes.Select(n => System.FormattableString.Invariant($"{n.m_id}:{n.m_type}@{n.m_time}/{n.m_position}x{n.m_width}>{n.m_subId}"))));
    }

    /// <summary>
    /// The editor's song time, in seconds, read from the player's AudioSource.
    /// </summary>
    static float SongTime { get { return CMapPlayer.Instance.GetComponent<AudioSource>().time; } }

    [Fact]
    public void EditorPlaysTheChartWithAutoReloadsJumpsPausesChangesSpeedAndLoops()
    {
        // A folder of its own beside the shared data folder, so emptying the data folder on start
        // leaves the chart files alone.
        string folder = Path.Combine(InGame.Data + "-editor");
        Directory.CreateDirectory(folder);
        // The settings give 240 BPM, no offset, a pad on the left and no right region.
        File.WriteAllText(Path.Combine(folder, "Map_Setting.xml"), "<MapSetting><BPM>240</BPM><TimeOffset>0</TimeOffset><Left>PAD</Left><Right>NONE</Right></MapSetting>");
        File.WriteAllText(Path.Combine(folder, "Map_Piano.txt"), "#01: n 0 30 20; n 48 30 20;\n");
        File.WriteAllText(Path.Combine(folder, "Map_Left.txt"), "#01: n 24 20 10;\n");
        File.WriteAllText(Path.Combine(folder, "Map_Right.txt"), "");
        string cwd = Directory.GetCurrentDirectory();
        // The chart files are read from the current directory, which finally restores even if an
        // assertion fails.
        Directory.SetCurrentDirectory(folder);
        try
        {
            InGame.StartAt("MapEditor");
            // Waits up to 300 frames for the map player to exist and start playing.
            for (int i = 0; i < 300 && !(CMapPlayer.Instance != null && CMapPlayer.Instance.m_isPlaying); i++) Engine.Frames(1);
            Engine.Run(1.7f);
            Assert.Equal(EMapPlayRegionType.PAD, CMapPlayer.Instance.m_mapAsset.m_leftRegion);
            Assert.Contains("MapPlayer/Left/Pad(Clone)", Commands.Tree("MapPlayer"));
            // Three scored notes: the two piano notes and the one left pad note.
            Assert.Equal(3, CMapPlayer.Instance.m_scoreMap.Count);

            // The + button raises the playback speed to 1.1, as the GUI label shows.
            GUI.Press("GUI/Editor Utility/+");
            Engine.Frames(2);
            Assert.Contains("GUI/Editor Utility [label \"1.1\"]", GUI.drawn);

            Input.PressKey(KeyCode.Space);
            Engine.Frames(2);
            float paused = SongTime;
            Engine.Run(0.3f);
            // Space pauses, and 0.3 seconds later the song time has not moved.
            Assert.Equal(paused, SongTime);

            File.WriteAllText("Map_Piano.txt", "#01: n 0 30 20; n 48 30 20;\n#05: n 0 30 20;\n");
            Input.PressKey(KeyCode.R);
            Engine.Frames(2);
            // R reloads the edited chart, which now has three piano notes.
            Assert.Equal(3, CMapPlayer.Instance.m_mapAsset.m_notes.m_notes.Count);

            GUI.Type("5");
            Engine.Frames(2);
            Input.PressKey(KeyCode.G);
            Engine.Frames(2);
            // G jumps to the typed 5, and the song time reads 5 seconds.
            Assert.Equal(5f, SongTime, 2);
            Engine.Run(1.3f);
            Assert.InRange(SongTime, 5.1f, 5.45f);
            Engine.Run(1f);
            // After a further second the song time is back under half a second, meaning it has
            // looped.
            Assert.True(SongTime < 0.5f, "the song did not loop: " + SongTime);
        }
        finally { Directory.SetCurrentDirectory(cwd); }
    }
}
