/*
 * Drives the game from song select into each background animation and checks the tree it shows.
 * Play seeds one save the first time it runs and copies that save back before every start, so each
 * map begins from the same rank and purchases. At advances frames until a bar and returns the
 * tree. Paused clears the player's playing flag and takes the tree two frames later. Each test
 * plays several maps in turn, and each Play restarts at song select.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The background animations: each family's map played in this process from song select as a player starts it (a save that
// reached rank 20, owns Package1 and bought Premium with bits; Auto pressed to full), its scripts seen through the tree (what
// they move, spawn or switch) while playing and after a pause.
public class BackgroundTests
{
    const string Root = "FreePlaySelection/";
    /// <summary>
    /// Each test process gets its own folder. The first Play seeds the save into it and every later
    /// Play reuses it, so one process seeds once and separate processes don't collide.
    /// </summary>
    static readonly string Seeded = Path.Combine(Path.GetTempPath(), "dnx-bga-" + System.Guid.NewGuid().ToString("N"));

    // Song select on a song (the list sorted by title, then its Top or Bottom; unsorted, the first song) and a level (that many
    // presses of the level button), on the extra page if asked; then Start, Auto pressed to full, Start; the map must be the one named.
    static CMapPlayer Play(string map, int levels, string end = null, bool extra = false, CSaveFactory2.PlayerSetting.BGAMode bga = CSaveFactory2.PlayerSetting.BGAMode.ON)
    {
        if (!Directory.Exists(Seeded))
        {
            // Summing the experience steps of ranks 1 to 19 gives the total that lands on rank 20.
            InGame.Seed(300, "Package1", Enumerable.Range(1, 19).Sum(CPlayerInfo.getDeltaExp), "Premium");
            InGame.CopySave(InGame.Data, Seeded);
        }
        // The callback restores the seeded save and marks three songs downloaded, so nothing an
        // earlier Play wrote carries into this one.
        InGame.StartAt("FreePlaySelection", () => { InGame.CopySave(Seeded, InGame.Data); FreePlayTests.Downloaded(InGame.Data, "song1", "song2", "song3"); });
        // Set on the loaded save data after the start, so it overrides the mode stored in the
        // seeded save.
        CGlobalMgr.SaveMgr.saveData.Setting.EnableBGA = bga;
        InGame.Type("wait 60");
        if (extra) InGame.Type("click " + Root + "UI/Menu", "wait 30", "click " + Root + "UI/Menu/Extra", "wait 200");
        if (end != null) InGame.Type(MapPlayerTests.Sorted(end));
        for (int i = 0; i < levels; i++) InGame.Type("click " + Root + "UI/Level", "wait 40");
        InGame.Type(MapPlayerTests.Start(MapPlayerTests.Auto));
        // The wait stops after 600 frames, so a start that never comes fails the checks below
        // instead of hanging.
        for (int i = 0; i < 600 && !(CMapPlayer.Instance != null && CMapPlayer.Instance.m_isPlaying); i++) Engine.Frames(1);
        // Confirms that the sort and the level presses landed on the intended chart before any
        // background is checked.
        Assert.Equal(map, CGlobalMgr.MapPlayer.get().m_mapID);
        Assert.True(CMapPlayer.Instance.m_mode.PAuto);
        return CMapPlayer.Instance;
    }

    // Plays until the map's bar, then gives the tree of the map player.
    static string At(CMapPlayer player, double bar)
    {
        // The wait stops after 400 frames. If the bar is not reached, the tree is taken anyway and
        // the caller's checks report it.
        for (int i = 0; i < 400 && player.barTime < bar; i++) Engine.Frames(1);
        return Commands.Tree(null);
    }

    static string Paused(CMapPlayer player)
    {
        // Clears the playing flag directly, and the two frames let the background scripts see the
        // change and stop.
        player.m_isPlaying = false;
        Engine.Frames(2);
        return Commands.Tree(null);
    }

    static T Find<T>() where T : Component { return Object.FindObjectOfType<T>(); }

    [Fact]
    public void WithBgaOffOrCoverNoBackgroundIsMade()
    {
        // Each mode other than ON is run in turn, and no path holding BGA_ may appear by bar 0.2.
        foreach (var mode in new[] { CSaveFactory2.PlayerSetting.BGAMode.OFF, CSaveFactory2.PlayerSetting.BGAMode.COVER })
        {
            Play("_map_song1_normal", 0, bga: mode);
            Assert.DoesNotContain("BGA_", At(CMapPlayer.Instance, 0.2));
        }
    }

    [Fact]
    public void BarTimedBackgroundsSwitchOnAtTheirBarAndStopOnPause()
    {
        const string Rose = "MapPlayer/BGA_DesertRose(Clone)/";
        CMapPlayer p = Play("_map_song3_basic", 0, "Top");
        // Bars 14.5 and 15.2 bracket the switch-on: the Sand object is absent before it, and all
        // three children are playing after it.
        Assert.DoesNotContain(Rose + "Sand", At(p, 14.5));
        string on = At(p, 15.2);
        Assert.Contains(Rose + "Sand (0, 0, 0) [ParticleSystem playing]", on);
        Assert.Contains(Rose + "Character (0, 0, 0) [Animation playing]", on);
        Assert.Contains(Rose + "Rose (0, 0, 0) [Animation playing]", on);
        Assert.Equal(0.5f, Find<CBGA_DesertRose>().add.sharedMaterial.GetColor("_TintColor").a);
        string off = Paused(p);
        Assert.Contains(Rose + "Sand (0, 0, 0) [ParticleSystem]", off);
        Assert.Contains(Rose + "Character (0, 0, 0) [Animation]", off);
        // After the pause, the playground particles run at timescale 0, so they stand still.
        Assert.Equal(0, Find<ParticlePlayground.PlaygroundParticlesC>().particleTimescale);
        // Setting the flag back resumes play, and half a bar later the character animation must
        // run again.
        p.m_isPlaying = true;
        Assert.Contains(Rose + "Character (0, 0, 0) [Animation playing]", At(p, p.barTime + 0.5));

        p = Play("_map_song3_hard", 2, "Top");
        Assert.Contains("BGA_ceonguk(Clone)/Fragment (0, 0, 0) [Animation]", At(p, 1.5));
        Assert.Contains("BGA_ceonguk(Clone)/Fragment (0, 0, 0) [Animation playing]", At(p, 2.2));
        Assert.Contains("BGA_ceonguk(Clone)/Fragment (0, 0, 0) [Animation]", Paused(p));

        p = Play("_map_song3_normal", 1, "Top");
        Assert.DoesNotContain("BGA_PA(Clone)/Particle", At(p, 66.5));
        Assert.Contains("BGA_PA(Clone)/Particle (0, 0, 0) [ParticleSystem playing]", At(p, 67.2));
        Assert.Contains("BGA_PA(Clone)/Particle (0, 0, 0) [ParticleSystem]", Paused(p));
    }

    [Fact]
    public void PerfectHitsSpawnMissilesAndBurstAndPauseStopsTheMovers()
    {
        CMapPlayer p = Play("_map_song1_mega", 0, extra: true);
        Assert.DoesNotContain("ObjectPoolRoot/Missile(Clone)", At(p, 0.5));
        string hit = At(p, 1.0);
        Assert.Matches(@"ObjectPoolRoot/Missile\(Clone\) \(-300, -[0-9.]+, 0\) \[SpriteRenderer sprite=missile, Missile, Rigidbody2D, BoxCollider2D\]", hit);
        Missile shot = null;
        // Steps one frame after each look, for up to 120 frames, until some missile's sprite is
        // hidden, which marks that it has hit.
        for (int i = 0; i < 120 && shot == null; i++, Engine.Frames(1)) shot = Object.FindObjectsOfType<Missile>().FirstOrDefault(m => !m.GetComponent<SpriteRenderer>().enabled);
        Assert.True(shot.transform.position.y < 150, "a missile ends on the invader, not at the end of its flight (y 200)");
        Assert.True(Find<BGAInvade.RotateZ>().transform.localRotation.z != 0);
        Assert.Contains("BGA_Invade(Clone) (0, 0, 0) [Animation[off], CMP_BGAnim, BGAInvadeController]", Paused(p));
        Assert.False(Find<BGAInvade.SinMove>().shouldUpdate);

        p = Play("_map_song2_mega", 0, "Bottom", true);
        // Counts the tree lines under the ring's segment path, and there must be four segments at
        // bar 0.5.
        Assert.Equal(4, At(p, 0.5).Split('\n').Count(l => l.StartsWith("MapPlayer/BGA_DCWH(Clone)/Ring/Segment(Clone)")));
        At(p, 2.3);
        Assert.True(Find<IxriTroGeneralPostProcess>()._ChromaticAberrationIntensity > 2);
        string off = Paused(p);
        Assert.Contains("OrthCamLerp[off]", off);
        Assert.Contains("MapPlayer/BGA_DCWH(Clone)/Ring (0, 0, 0) [RotatingCircularMesh[off]]", off);
    }

    [Fact]
    public void SpectrumLightSpineAndScoreGraphBackgroundsFollowTheSong()
    {
        CMapPlayer p = Play("_map_song2_hard", 1, "Bottom");
        At(p, 0.5);
        Assert.True(Find<IxriTroGeneralPostProcess>()._Random_ChromaticAberrationFlicking);
        Assert.Contains("BGA_Sandwich(Clone)/Spectrum (0, 0, 0) [CBGA_Sandwich[off]]", Paused(p));
        // The flicker that was on while playing must be off after the pause.
        Assert.False(Find<IxriTroGeneralPostProcess>()._Random_ChromaticAberrationFlicking);

        p = Play("_map_song1_hard", 1);
        At(p, 0.5);
        Assert.Equal(new Vector3(60, 0, 1), Find<CBGA_80>().bars[3].localScale);

        p = Play("_map_song2_normal", 0, "Bottom");
        At(p, 0.5);
        // The light's alpha near 0.2 at bar 0.5 and near 0.11 at bar 1.0 shows it fading as the
        // song goes on.
        Assert.InRange(Find<CGBA_forgetMeNot>().lightRen.material.GetColor("_TintColor").a, 0.18f, 0.22f);
        At(p, 1.0);
        Assert.InRange(Find<CGBA_forgetMeNot>().lightRen.material.GetColor("_TintColor").a, 0.1f, 0.12f);

        p = Play("_map_song1_normal", 0);
        Assert.Contains("BGA_Spine(Clone)/Dancer (0, 0, 0) [SkeletonAnimation]", At(p, 0.3));
        Assert.Contains("BGA_Spine(Clone)/Dancer (0, 0, 0) [SkeletonAnimation[off]]", Paused(p));

        p = Play("_map_song3_giga", 0, "Top", true);
        // The graph must not exist at bar 8.5 and must appear with its mesh parts by bar 9.8.
        Assert.DoesNotContain("Graph", At(p, 8.5));
        Assert.Contains("BGA_LineRenderer(Clone)/Graph (0, 0, 0) [MeshFilter, MeshRenderer, C4LineRenderer, C4LineRendererClient]", At(p, 9.8));
        Assert.NotNull(Find<MeshFilter>().mesh);
    }
}
