// The MapPlayer scene (playing a map) and its prefabs: regions with their note pools, the meters, the pause
// menu, the result and game-over screens, and the background animations of the tutorial and calibration maps.
// World units are screen pixels (the camera's half height is 540): pad lanes run up the sides, the piano
// along the bottom.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    // The assets that maps and the result screen load by name (a file under Resources in the game).
    static void MapAssets()
    {
        // Each name registered here is later loaded as a resource; the builder is passed through
        // Engine.Asset rather than called, so the object is made from the builder when the asset
        // is needed.
        Resources.Register("_bga_tutorial", Engine.Asset(TutorialBGA));
        Resources.Register("_bga_calibration", Engine.Asset(CalibrationBGA));
        // The foreach variable is a fresh variable on each pass, so every lambda keeps its own
        // avatar's prefabId; each avatar gets one entry keyed by that id.
        foreach (CAvatorList.AvatorInfo info in CAvatorList.g_avatorList.avators)
            Resources.Register(info.prefabId, Engine.Asset(() => AvatorLook(info.prefabId)));
    }

    /// <summary>
    /// The child object and its picture share one name, so for example SR(go, "Glow") puts the
    /// "Glow" art on a child called "Glow".
    /// </summary>
    static SpriteRenderer SR(GameObject parent, string name, Vector3 pos = default(Vector3))
    {
        GameObject go = Obj(name, parent, pos);
        return Picture(go, name);
    }

    // A clip's curve from one value to another between two times, on each of the paths.
    static AnimationClip Curve(AnimationClip clip, System.Type type, string property, float from, float to, float t0, float t1, params string[] paths)
    {
        // Every path gets its own two-key curve; with Unity's Keyframe(time, value) both tangents
        // are flat, so the value eases from `from` at t0 to `to` at t1.
        foreach (string p in paths) clip.SetCurve(p, type, property, new AnimationCurve(new Keyframe(t0, from), new Keyframe(t1, to)));
        return clip;
    }

    /// <summary>
    /// Order is kept, so index i of the result is the sprite of names[i]; the digit tables rely on
    /// this, with index 3 being the art "3".
    /// </summary>
    static Sprite[] Arts(params string[] names) { return names.Select(Art).ToArray(); }

    // Digits are made right to left (digits[0] is the last), so a `tree` lists them in reading order.
    static CNumberView Number(GameObject parent, string name, int count, Vector3 pos = default(Vector3))
    {
        GameObject go = Obj(name, parent, pos);
        var digits = new SpriteRenderer[count];
        // Counting down creates the children d(count-1) first and d0 last, so with count 7 the
        // hierarchy reads d6, d5, ... d0 while digits[0] still holds the last digit.
        for (int i = count - 1; i >= 0; i--) digits[i] = SR(go, "d" + i);
        CNumberView v = go.AddComponent<CNumberView>();
        v.digits = digits;
        v.startUpNuber = "";
        // numberSprite[n] is the sprite for digit n because Arts keeps the order of "0" to "9";
        // the other signs are single sprites.
        v.Set("numberSprite", Arts("0", "1", "2", "3", "4", "5", "6", "7", "8", "9"))
         .Set("dotSprite", Art(".")).Set("slashSprite", Art("/")).Set("plusSprite", Art("+")).Set("minusSprite", Art("-"));
        return v;
    }

    static CNumberViewRoll Roll(GameObject parent, string name, int count)
    {
        // The roll sits on the same object as its number view, so its object is named by `name`;
        // the result screen's clip drives the roll's "t" through these names, and renaming a roll
        // breaks that curve.
        CNumberView v = Number(parent, name, count);
        CNumberViewRoll r = v.gameObject.AddComponent<CNumberViewRoll>();
        r.number = v;
        return r;
    }

    static CObjectPool Pool(GameObject parent, params (string name, GameObject prefab)[] prefabs)
    {
        CObjectPool pool = Obj("Pool", parent).AddComponent<CObjectPool>();
        // One pool entry is made per tuple, in argument order, each pairing the name with its
        // prefab asset.
        pool.m_prefab = prefabs.Select(p => new CObjectPool.CPrefab { m_name = p.name, m_prefab = p.prefab }).ToList();
        return pool;
    }

    /// <summary>
    /// A note travels start, then end (its hit line), then exit; the pool object is stored so the
    /// movement can reach the note's pool entry.
    /// </summary>
    static CNoteMovement Movement(GameObject go, CObjectPoolObject poolObj, Vector3 start, Vector3 end, Vector3 exit)
    {
        CNoteMovement m = go.AddComponent<CNoteMovement>();
        m.m_poolObj = poolObj;
        m.m_startLoc = start; m.m_endLoc = end; m.m_exitLoc = exit;
        return m;
    }

    /// <summary>
    /// Pad notes run along local x from 0 to the hit line at 850 and leave at 1100; the pad hit
    /// region centred at x 900 with width 300 spans 750 to 1050, so it contains both the hit line
    /// and the exit point.
    /// </summary>
    static readonly Vector3 PadStart = new Vector3(0, 0, 0), PadEnd = new Vector3(850, 0, 0), PadExit = new Vector3(1100, 0, 0);
    /// <summary>
    /// Piano notes fall from the top edge (y 540, the camera's half height) to the hit line at -300
    /// and leave at the bottom edge, -540; the piano hit region spans y -540 to -300, so the hit
    /// line is its top edge.
    /// </summary>
    static readonly Vector3 PianoStart = new Vector3(0, 540, 0), PianoEnd = new Vector3(0, -300, 0), PianoExit = new Vector3(0, -540, 0);

    static GameObject NormalNote<T>(string name, Vector3 start, Vector3 end, Vector3 exit) where T : MonoBehaviour
    {
        GameObject go = Obj(name);
        CObjectPoolObject po = go.AddComponent<CObjectPoolObject>();
        CNoteMovement m = Movement(go, po, start, end, exit);
        // A normal note's body is three renderers, left, middle and right, each a child named
        // after its part.
        go.AddComponent<T>().Set("_noteMovement", m).Set("m_rendL", SR(go, "L")).Set("m_rendM", SR(go, "M")).Set("m_rendR", SR(go, "R"));
        return go;
    }

    static GameObject ChainNote<T>(string name, Vector3 start, Vector3 end, Vector3 exit) where T : MonoBehaviour
    {
        GameObject go = Obj(name);
        CObjectPoolObject po = go.AddComponent<CObjectPoolObject>();
        CNoteMovement m = Movement(go, po, start, end, exit);
        // A chain note's body has five parts, adding LM, C and RM between the two ends.
        go.AddComponent<T>().Set("_noteMovement", m).Set("m_rendL", SR(go, "L")).Set("m_rendLM", SR(go, "LM"))
          .Set("m_rendC", SR(go, "C")).Set("m_rendRM", SR(go, "RM")).Set("m_rendR", SR(go, "R"));
        return go;
    }

    // A hold note: a front and a back end moving on their own; lanes on local x, travel on local y
    // (the pad's hold prefab is turned a quarter so that its travel runs along the pad).
    static GameObject HoldNote<T>(string name, Vector3 start, Vector3 end, Vector3 exit, float turn) where T : MonoBehaviour
    {
        GameObject go = Obj(name);
        // For the pad's hold note, turn is 90 and its points are given on negative y; rotating (0,
        // -850) by 90 degrees about z gives (850, 0), which is PadEnd, so its travel matches the
        // pad's other notes.
        go.transform.localRotation = Quaternion.Euler(0, 0, turn);
        CObjectPoolObject po = go.AddComponent<CObjectPoolObject>();
        GameObject front = Obj("Front", go), back = Obj("Back", go);
        GameObject particle = Obj("Particle", go);
        // The particle child starts switched off.
        particle.SetActive(false);
        GameObject pattern = Obj("Pattern", go);
        var pr = pattern.AddComponent<MeshRenderer>();
        T note = go.AddComponent<T>();
        // Front and back get separate movements on the same path and share one pool object; frames
        // F1 to F4 ride on the front end and F6 to F9 on the back end.
        note.Set("_noteMovementFront", Movement(front, po, start, end, exit)).Set("_noteMovementBack", Movement(back, po, start, end, exit))
            .Set("_frame1", SR(front, "F1")).Set("_frame2", SR(front, "F2")).Set("_frame3", SR(front, "F3")).Set("_frame4", SR(front, "F4"))
            .Set("_frame6", SR(back, "F6")).Set("_frame7", SR(back, "F7")).Set("_frame8", SR(back, "F8")).Set("_frame9", SR(back, "F9"))
            .Set("_frameCenter", Obj("Center", go).transform).Set("_pattern", pattern.transform).Set("_patternRend", pr)
            .Set("particleEffect", particle.AddComponent<ParticleSystem>());
        return go;
    }

    static GameObject Effect<T>(string name) where T : MonoBehaviour
    {
        GameObject go = Obj(name);
        CObjectPoolObject po = go.AddComponent<CObjectPoolObject>();
        // The mixer effect names its particle member "particleEffect", while the pad and piano
        // effects use "particle_effect", so the member name is picked by the effect's type.
        go.AddComponent<T>().Set("m_poolObject", po).Set("m_sprite", Picture(go, name))
          .Set(typeof(T) == typeof(CNE_MixerEffect) ? "particleEffect" : "particle_effect", Obj("Particle", go).AddComponent<ParticleSystem>());
        return go;
    }

    static GameObject PadPrefab()
    {
        GameObject go = Obj("Pad");
        go.AddComponent<Animation>().clip = Clip("_anim_pad_in", 0.5f);
        // The pad pool holds five prefabs: normal and hold notes plus the perfect, good and miss
        // hit effects, the three effects differing only by name and art.
        CObjectPool pool = Pool(go, ("Normal", Engine.Asset(() => NormalNote<CN_PadNormal>("PadNormal", PadStart, PadEnd, PadExit))),
            ("Hold", Engine.Asset(() => HoldNote<CN_PadHold>("PadHold", new Vector3(0, -PadStart.x, 0), new Vector3(0, -PadEnd.x, 0), new Vector3(0, -PadExit.x, 0), 90))),
            ("PerfectHit", Engine.Asset(() => Effect<CNE_PadEffect>("PerfectHit"))), ("GoodHit", Engine.Asset(() => Effect<CNE_PadEffect>("GoodHit"))),
            ("MissHit", Engine.Asset(() => Effect<CNE_PadEffect>("MissHit"))));
        // The pad's hit region is 300 wide around x 900 and 720 tall, covering y -360 to 360.
        go.AddComponent<CMP_RegionPad>().Set("m_pool", pool).Set("_hitRegion", new Bounds(new Vector3(900, 0, 0), new Vector3(300, 720, 1)));
        return go;
    }

    static GameObject MixerPrefab()
    {
        GameObject go = Obj("Mixer");
        go.AddComponent<Animation>().clip = Clip("_anim_mixer_in", 0.5f);
        // The slider stands at x 850, the same hit line where mixer chain notes end their travel.
        GameObject slider = Obj("Slider", go, new Vector3(850, 0, 0));
        Picture(slider, "slider");
        CObjectPool pool = Pool(go, ("Chain", Engine.Asset(() => ChainNote<CN_MixerChain>("MixerChain", PadStart, PadEnd, PadExit))),
            ("Effect", Engine.Asset(() => Effect<CNE_MixerEffect>("MixerEffect"))));
        go.AddComponent<CMP_RegionMixer>().Set("m_pool", pool).Set("m_slider", slider)
          .Set("_hitRegion", new Bounds(new Vector3(900, 0, 0), new Vector3(300, 720, 1)));
        return go;
    }

    static void MapPlayer()
    {
        GameObject root = Obj("MapPlayer");
        root.AddComponent<AudioSource>().playOnAwake = false;
        Animation anim = root.AddComponent<Animation>();
        anim.playAutomatically = false;
        // Between 0.2 and 0.3 seconds the start clip raises m_IsActive on the five named children;
        // the paths must match the names of the objects made below, or the curve drives nothing.
        anim.clip = Curve(Clip("_anim_MapPlayer_start", 0.5f), typeof(GameObject), "m_IsActive", 0, 1, 0.2f, 0.3f,
                          "Center", "Left", "Right", "TimeLine", "Region_System");
        // The clip is also added under its own name so it can be played by name later; with
        // playAutomatically off, nothing plays until a call starts it.
        anim.AddClip(anim.clip, anim.clip.name);
        anim.AddClip(Clip("_anim_MapPlayer_end", 0.5f), "_anim_MapPlayer_end");

        GameObject cam = Obj("Camera", root);
        // An orthographic size of 540 shows 1080 world units from bottom to top, so one unit is
        // one pixel of a 1080-high screen.
        cam.AddComponent<Camera>().orthographicSize = 540;
        cam.tag = "MainCamera";
        cam.AddComponent<CMP_Camera>();

        GameObject center = Obj("Center", root), left = Obj("Left", root), right = Obj("Right", root);
        GameObject piano = Obj("Piano", center);
        CObjectPool pianoPool = Pool(piano, ("Normal", Engine.Asset(() => NormalNote<CN_PianoNormal>("PianoNormal", PianoStart, PianoEnd, PianoExit))),
            ("Hold", Engine.Asset(() => HoldNote<CN_PianoHold>("PianoHold", PianoStart, PianoEnd, PianoExit, 0))),
            ("Chain", Engine.Asset(() => ChainNote<CN_PianoChain>("PianoChain", PianoStart, PianoEnd, PianoExit))),
            ("PerfectHit", Engine.Asset(() => Effect<CNE_PianoEffect>("PerfectHit"))), ("GoodHit", Engine.Asset(() => Effect<CNE_PianoEffect>("GoodHit"))),
            ("MissHit", Engine.Asset(() => Effect<CNE_PianoEffect>("MissHit"))));
        CMP_RegionPiano regionPiano = piano.AddComponent<CMP_RegionPiano>();
        // The piano hit region spans x -750 to 750 and y -540 to -300, from the bottom edge up to
        // the piano hit line.
        regionPiano.Set("m_pool", pianoPool).Set("_hitRegion1", new Bounds(new Vector3(0, -420, 0), new Vector3(1500, 240, 1)));

        GameObject grade = Obj("Grade", root, new Vector3(0, 200, 0));
        // The two grade meters sit at x -600 and x 600 under a parent at y 200; the HP bar keeps
        // them as its left and right grades.
        CMP_GradeMeter grade1 = GradeMeter(grade, "Grade1", -600), grade2 = GradeMeter(grade, "Grade2", 600);

        GameObject score = Obj("Score", root, new Vector3(700, 480, 0));
        CMP_ScoreMeter scoreMeter = score.AddComponent<CMP_ScoreMeter>();
        scoreMeter.m_numberView = Number(score, "Number", 7);

        GameObject combo = Obj("Combo", root, new Vector3(0, 300, 0));
        GameObject warp = Obj("Warp", combo), warp2 = Obj("Warp2", combo);
        CMP_ComboMeter comboMeter = combo.AddComponent<CMP_ComboMeter>();
        comboMeter.numbers = Arts("0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
        comboMeter.digits = new SpriteRenderer[7];
        // Digits are made from d6 down to d0, each 60 units left of the previous one, so d0, the
        // last digit, stands at x 0 and d6 at x -360.
        for (int i = 6; i >= 0; i--) comboMeter.digits[i] = SR(warp, "d" + i, new Vector3(-60 * i, 0, 0));
        comboMeter.warp = warp.transform;
        comboMeter.warp2 = warp2.transform;

        // At 16:9 the screen's half width is 960, so the time line starts at the left edge, 10
        // units below the top.
        GameObject timeLine = Obj("TimeLine", root, new Vector3(-960, 530, 0));
        CMP_TimeLine tl = timeLine.AddComponent<CMP_TimeLine>();
        tl.m_Body = SR(timeLine, "Body").transform;
        tl.m_Head = SR(timeLine, "Head").transform;

        GameObject sys = Obj("Region_System", root);
        CMP_RegionSystem system = sys.AddComponent<CMP_RegionSystem>();
        system.m_PauseBtn = SR(sys, "PauseBtn", new Vector3(0, 480, 0));
        system.m_pauseMenu = PauseMenu(sys, system);
        // The system hit region is centred on the pause button at y 480, and its height of 120
        // spans y 420 to 540, the top strip of the screen.
        system.Set("_hitRegion", new Bounds(new Vector3(0, 480, 0), new Vector3(300, 120, 1)));
        Picture(Obj("SysBg", root), "sys_bg");

        GameObject info = Obj("SongInfo", root);
        CMP_PianoUnderInfo songInfo = info.AddComponent<CMP_PianoUnderInfo>();
        // The seven level names are listed in the same order as the name bar's list on the result
        // screen.
        songInfo.levelName = Arts("BASIC", "NORMAL", "HARD", "MEGA", "GIGA", "TERA", "TECH");
        songInfo.level = SR(info, "Level"); songInfo.songName = SR(info, "SongName");
        songInfo.auto = SR(info, "Auto"); songInfo.mirror = SR(info, "Mirror"); songInfo.narrow = SR(info, "Narrow");
        songInfo.bleed = SR(info, "Bleed"); songInfo.accel = SR(info, "Accel");
        songInfo.blueSp = Art("mod_blue"); songInfo.redSp = Art("mod_red");

        GameObject hp = Obj("HPBar", root, new Vector3(0, 420, 0));
        CMP_HPBar hpBar = hp.AddComponent<CMP_HPBar>();
        hpBar.gradeL = grade1.transform; hpBar.gradeR = grade2.transform;
        hpBar.glow = SR(hp, "Glow"); hpBar.bar = SR(hp, "Bar");

        CMapPlayer player = root.AddComponent<CMapPlayer>();
        // The scene links are written into the player's private `_reference` field, which is read
        // by reflection; if the field's name changes, GetField returns null and this line throws.
        object reference = typeof(CMapPlayer).GetField("_reference", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(player);
        // The pad, mixer, result and game-over prefabs are handed over as assets built by this
        // file's builders, not as objects in the scene.
        reference.Set("m_regionPiano", regionPiano).Set("m_grade1", grade1).Set("m_grade2", grade2).Set("m_score", scoreMeter).Set("m_combo", comboMeter)
            .Set("m_prefabPad", Engine.Asset(PadPrefab)).Set("m_prefabMixer", Engine.Asset(MixerPrefab)).Set("m_flick", SR(root, "Flick"))
            .Set("m_timeLine", tl).Set("m_resultScreen", Engine.Asset(ResultScreen)).Set("m_gameOverScreen", Engine.Asset(GameOverScreen))
            .Set("m_center", center.transform).Set("m_left", left.transform).Set("m_right", right.transform).Set("m_system", system)
            .Set("m_songInfo", songInfo).Set("m_hpbar", hpBar).Set("m_background", SR(root, "Background"));
    }

    static CMP_GradeMeter GradeMeter(GameObject parent, string name, float x)
    {
        GameObject go = Obj(name, parent, new Vector3(x, 0, 0));
        GameObject wrap = Obj("Wrap", go);
        CMP_GradeMeter g = go.AddComponent<CMP_GradeMeter>();
        // All four grade sprites sit under one Wrap child, which the meter keeps as _wrap.
        g._p = SR(wrap, "PERFECT"); g._p2 = SR(wrap, "PERFECT2"); g._g = SR(wrap, "GOOD"); g._m = SR(wrap, "MISS");
        g._wrap = wrap.transform;
        return g;
    }

    static CMP_PauseMenu PauseMenu(GameObject parent, CMP_RegionSystem system)
    {
        GameObject go = Obj("PauseMenu", parent);
        CMP_PauseMenu menu = go.AddComponent<CMP_PauseMenu>();
        menu.m_sysReg = system;
        menu.m_anim = go.AddComponent<Animation>();
        menu.m_anim.playAutomatically = false;
        menu.m_fadeIn = Clip("_anim_pause_in", 0.3f);
        menu.m_fadeOut = Clip("_anim_pause_out", 0.3f);
        // Resume gets a BoxCollider2D of its own and keeps a link back to its menu, unlike the
        // Retry and Menu buttons.
        GameObject resume = Obj("Resume", go, new Vector3(0, 100, 0));
        resume.AddComponent<BoxCollider2D>();
        CMP_PauseResume r = resume.AddComponent<CMP_PauseResume>();
        r.spriteRender = Picture(resume, "resume");
        r.m_pauseMenu = menu;
        menu.resume_btn = r;
        menu.retry_btn = Button("Retry", go, new Vector3(-200, -100, 0));
        // NoRetry takes the same position as Retry.
        menu.noretryBtn = Obj("NoRetry", go, new Vector3(-200, -100, 0));
        menu.menu_btn = Button("Menu", go, new Vector3(200, -100, 0));
        // The menu is built inactive and stays hidden until something activates it.
        go.SetActive(false);
        return menu;
    }

    static GameObject ResultScreen()
    {
        GameObject go = Obj("ResultScreen");
        go.AddComponent<AudioSource>().clip = Sound("result", 2f);
        Animation anim = go.AddComponent<Animation>();
        anim.playAutomatically = false;
        // The clip fires PlayGrade at 0.3 s, showNewBest and showNewCombo together at 0.6 s,
        // showRankLocked at 0.9 s and endDetecting at the 1 s end; the five rolls count up between
        // 0.1 and 0.5 s.
        anim.clip = Curve(Clip("_anim_result", 1f, (0.3f, "PlayGrade"), (0.6f, "showNewBest"), (0.6f, "showNewCombo"),
                                    (0.9f, "showRankLocked"), (1f, "endDetecting")), typeof(CNumberViewRoll), "t", 0, 1, 0.1f, 0.5f,
                          "Score", "Perfect", "Good", "Miss", "Combo");
        // The best score counts up from 0.6 to 0.9 s, starting with the showNewBest event, and the
        // experience bar fills from 0.5 to 0.9 s; both paths name objects made below.
        Curve(Curve(anim.clip, typeof(CNumberViewRoll), "t", 0, 1, 0.6f, 0.9f, "BestScore"), typeof(CMPRS_ExpBar), "faction", 0, 1, 0.5f, 0.9f, "ExpBar");
        CMP_ResultScreen rs = go.AddComponent<CMP_ResultScreen>();
        rs.retryBtn = Button("Retry", go, new Vector3(-300, -450, 0));
        rs.noretryBtn = Obj("NoRetry", go, new Vector3(-300, -450, 0));
        rs.menuBtn = Button("Menu", go, new Vector3(300, -450, 0));
        rs.textView = Obj("SongTitle", go).AddComponent<TextMesh>();
        rs.m_fullCombo = SR(go, "FullCombo").gameObject;
        rs.m_score = Roll(go, "Score", 7);
        rs.m_bestScore = Roll(go, "BestScore", 7);
        rs.m_perfectNumber = Roll(go, "Perfect", 4);
        rs.m_goodNumber = Roll(go, "Good", 4);
        rs.m_missNumber = Roll(go, "Miss", 4);
        rs.m_combo = Roll(go, "Combo", 4);
        rs.newBest = SR(go, "NewBest").gameObject;
        rs.newCombo = SR(go, "NewCombo").gameObject;
        // NewBest stays active with its renderer off, while NewCombo is deactivated in the loop at
        // the end.
        rs.newBest.GetComponent<SpriteRenderer>().enabled = false;
        foreach (GameObject n in new[] { rs.newBest, rs.newCombo })
        {
            var c = new RuntimeAnimatorController { name = n.name };
            // The state name is built from the object's name with its first letter lowered, so
            // "NewBest" gives "_ui3_newBest_In" and "NewCombo" gives "_ui3_newCombo_In".
            string state = "_ui3_" + char.ToLower(n.name[0]) + n.name.Substring(1) + "_In";
            c.AddState(state, Clip(state, 0.5f), false);
            n.AddComponent<Animator>().runtimeAnimatorController = c;
        }
        GameObject grade = Obj("Grade", go);
        rs.Set("m_songName", SR(go, "SongName")).Set("gradeParent", grade.transform).Set("m_background", SR(go, "Background"))
          .Set("avatorTrs", Obj("Avator", go).transform)
          .Set("gradeGO", System.Enum.GetNames(typeof(EGameGrade)).Select(g => Engine.Asset(() =>
          {
              GameObject pf = Obj("Grade_" + g);
              Picture(pf, "grade_" + g);
              pf.AddComponent<Animation>().clip = Clip("grade_in", 0.5f);
              return pf;
          })).ToArray());
        GameObject nameBar = Obj("NameBar", go);
        rs.Set("nameBar", nameBar.AddComponent<CMPRS_NameBar>());
        // The name bar's three sprite tables have seven entries each, so index i of the level
        // names, squares and sub-squares belongs to the same level.
        nameBar.GetComponent<CMPRS_NameBar>().Set("LevelNameSp", SR(nameBar, "LevelName")).Set("levelSqareSp", SR(nameBar, "Square"))
            .Set("levelSubSquareSp", SR(nameBar, "SubSquare")).Set("levelName", Arts("BASIC", "NORMAL", "HARD", "MEGA", "GIGA", "TERA", "TECH"))
            .Set("levelSqare", Arts("sq0", "sq1", "sq2", "sq3", "sq4", "sq5", "sq6")).Set("levelSubSquare", Arts("ss0", "ss1", "ss2", "ss3", "ss4", "ss5", "ss6"));
        GameObject exp = Obj("ExpBar", go);
        CMPRS_ExpBar bar = exp.AddComponent<CMPRS_ExpBar>();
        bar.offset = Obj("Offset", exp).transform; bar.expBar = Obj("Bar", exp).transform;
        bar.expL = SR(exp, "L").transform; bar.expM = SR(exp, "M").transform; bar.expR = SR(exp, "R").transform;
        bar.expBarOffset = Obj("BarOffset", exp).transform;
        bar.rankNumber = Number(exp, "Rank", 4);
        bar.expAddNumber = Number(exp, "ExpAdd", 6);
        bar.mulitple = Obj("Multiple", exp);
        bar.ExpboostPercent = Number(bar.mulitple, "Percent", 4);
        rs.m_expBar = bar;
        GameObject modes = Obj("Modes", go);
        rs.modeRed = Art("mod_red"); rs.modeBlue = Art("mod_blue");
        // Five mode slots each get an icon and a caption, alongside eight flick objects.
        rs.modes = Enumerable.Range(0, 5).Select(i => SR(modes, "Mode" + i)).ToArray();
        rs.modeCaption = Enumerable.Range(0, 5).Select(i => SR(modes, "Caption" + i)).ToArray();
        rs.modesFlick = Enumerable.Range(0, 8).Select(i => Obj("Flick" + i, modes)).ToArray();
        // The auto mode has four sprites, for left, right, both sides and all.
        rs.modeAutoSprite = Arts("auto_L", "auto_R", "auto_LR", "auto_all");
        rs.modeMirrorSprite = Art("mirror"); rs.modeBleedSprite = Art("bleed");
        rs.modeNarrowSprite = Arts("narrow75", "narrow50", "narrow25");
        rs.modeAccelSprite = Arts("accel1", "accel2");
        rs.fbBtn = Button("Facebook", go, new Vector3(600, -450, 0)); rs.fbLoading = Obj("FbLoading", go); rs.fbFinish = Obj("FbFinish", go);
        rs.twBtn = Button("Twitter", go, new Vector3(750, -450, 0)); rs.twLoading = Obj("TwLoading", go); rs.twFinish = Obj("TwFinish", go);
        rs.cloudLoading = Obj("CloudLoading", go); rs.cloudSucced = Obj("CloudSucceeded", go); rs.cloudFailed = Button("CloudFailed", go, Vector3.zero);
        rs.rankingLoading = Obj("RankingLoading", go); rs.rankingSucced = Obj("RankingSucceeded", go); rs.rankingFailed = Button("RankingFailed", go, Vector3.zero);
        // The share, cloud and ranking status objects and NewCombo all start inactive; for the two
        // failure buttons the whole object is switched off.
        foreach (GameObject off in new[] { rs.fbLoading, rs.fbFinish, rs.twLoading, rs.twFinish, rs.cloudLoading, rs.cloudSucced, rs.cloudFailed.gameObject,
                                           rs.rankingLoading, rs.rankingSucced, rs.rankingFailed.gameObject, rs.newCombo })
            off.SetActive(false);
        return go;
    }

    static GameObject GameOverScreen()
    {
        GameObject go = Obj("GameOverScreen");
        CMP_GameOverScreen s = go.AddComponent<CMP_GameOverScreen>();
        // The game-over clip fires FXSound at 0.2 s.
        go.AddComponent<Animation>().clip = Clip("_anim_gameover", 1f, (0.2f, "FXSound"));
        s.dieSound = Sound("die", 1f);
        s.nameSprite = SR(go, "SongName");
        s.retry = Button("Retry", go, new Vector3(-200, -200, 0));
        s.noretry = Obj("NoRetry", go, new Vector3(-200, -200, 0));
        s.menu = Button("Menu", go, new Vector3(200, -200, 0));
        return go;
    }

    static GameObject TutorialBGA()
    {
        GameObject go = Obj("BGA_Tutorial");
        CMP_BGAnim anim = go.AddComponent<CMP_BGAnim>();
        // The tutorial behaviour gets the background animator on the same object and one Resume
        // button at the centre.
        CBGA_Tutorial t = go.AddComponent<CBGA_Tutorial>();
        t.anim = anim;
        t.resume = Button("Resume", go, Vector3.zero);
        return go;
    }

    static GameObject CalibrationBGA()
    {
        GameObject go = Obj("BGA_Calibration");
        CMP_BGAnim anim = go.AddComponent<CMP_BGAnim>();
        CCalibrationScene c = go.AddComponent<CCalibrationScene>();
        c.anim = anim;
        c.plus = Button("Plus", go, new Vector3(300, 0, 0));
        c.minus = Button("Minus", go, new Vector3(-300, 0, 0));
        c.ok = Button("OK", go, new Vector3(0, -300, 0));
        c.reset = Button("Reset", go, new Vector3(300, -300, 0));
        c.back = Button("Back", go, new Vector3(-300, -300, 0));
        // From left to right the sign sits at x -100, a one-digit number at -50 and a two-digit
        // number at 50.
        c.sign = SR(go, "Sign", new Vector3(-100, 0, 0));
        c.digi = Number(go, "Digit", 1, new Vector3(-50, 0, 0));
        c.point = Number(go, "Point", 2, new Vector3(50, 0, 0));
        c.plusSprite = Art("+"); c.minusSprite = Art("-");
        c.pointer = Obj("Pointer", go).transform;
        return go;
    }
}
