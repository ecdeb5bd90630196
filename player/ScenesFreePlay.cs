// The song select (FreePlaySelection): cover, song bar, level button, song list, sort panel, page buttons,
// the start overlay with the mods and speed, the mascot, and the songs' previews and covers as resources.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Registers every song's preview sound and cover art as resources under their ids, then builds
    /// the scene. The manager's reference object is filled as each part is made. The overlay object
    /// and the start button are made before the covers, because each cover refers to both.
    /// </summary>
    static void FreePlaySelection()
    {
        foreach (CSongList.SongData s in CSongList.songList.Songs)
        {
            // Each preview and each cover is registered under its own id, so later lookups by id
            // find it.
            Resources.Register(s.PreviewAudio.id, Sound(s.PreviewAudio.id, 30f));
            Resources.Register(s.Cover.id, Art(s.Cover.id));
        }

        GameObject root = Obj("FreePlaySelection");
        AudioSource preview = root.AddComponent<AudioSource>();
        Camera cam = Obj("Camera", root).AddComponent<Camera>();
        cam.tag = "MainCamera";
        // An orthographic size of 540 makes the view 1080 units tall, so y = 480 is near the top
        // edge and ±540 are the top and bottom edges.
        cam.orthographicSize = 540f;
        CFreePlaySceneMgr mgr = root.AddComponent<CFreePlaySceneMgr>();
        mgr.m_songSelectionSound = Sound("fp_select", 0.3f);
        mgr.m_changeSongSound = Sound("fp_level", 0.3f);
        mgr.m_failSound = Sound("fp_fail", 0.3f);
        CFreePlaySceneMgr.ReferenceObject r = mgr._ref;
        r.cam = cam;
        r.songAseetMgr = Obj("Assets", root).AddComponent<CFP_SongAssetMgr>();

        // The UI that slides away while the start overlay or the song list covers it.
        GameObject ui = Obj("UI", root);
        CFP_UIAnimation fpui = ui.AddComponent<CFP_UIAnimation>();
        // The title button goes at the top left of the UI group, at (-860, 480).
        r.m_toTitle = Button("Title", ui, new Vector3(-860, 480, 0));
        GameObject tutorial = Obj("Tutorial", root);
        // The tutorial object is a sibling of UI, not a child. Its disappear script is added here,
        // and the level button and the song mover are given it below.
        tutorial.AddComponent<CFP_TutorialDisappear>();

        // The covers: the current song's, the previous one's above and the next one's below.
        GameObject covers = Obj("Cover", root);
        CFP_SongMove_Float move = Obj("SongMove", root).AddComponent<CFP_SongMove_Float>();
        r.m_songMove_float = move;
        // Only the object exists at this point. Its CFP_StartOverlay component is added later,
        // after the covers have been given the object.
        GameObject overlayGO = Obj("StartOverlay", root, new Vector3(0, 0, -1930));
        CFP_StartBtn_Anim playBtn = StartButton(overlayGO);
        // The three covers differ in y and in loading priority. Up and Low sit 1180 units above
        // and below the current cover, which puts them past the ±540 edges of the view.
        r.m_cover = Cover("Current", covers, 0, mgr, move, overlayGO, playBtn);
        r.m_coverUp = Cover("Up", covers, 1180, mgr, move, overlayGO, playBtn);
        r.m_coverLow = Cover("Low", covers, -1180, mgr, move, overlayGO, playBtn);
        // Passes the same start button that each cover holds, so the overlay and the covers act on
        // a single button.
        r.m_startOverlay = StartOverlay(overlayGO, r.songAseetMgr, cam, fpui, playBtn);

        r.m_songBar = SongBar(ui);
        r.m_levelBtn = LevelButton(ui, tutorial);
        // The song bar gets the level button and the level button's number view, which is made
        // inside LevelButton.
        r.m_songBar.Set("levelBtn", r.m_levelBtn).Set("levelNumber", r.m_levelBtn.levelnumber);

        // The song list shown while browsing, and the sort panel over it.
        GameObject listGO = Obj("SongList", root, new Vector3(-500, 0, 0));
        CFP_SongList list = listGO.AddComponent<CFP_SongList>();
        list.m_list = Obj("List", listGO).transform;
        list.fpui = fpui;
        list.m_playBtn = playBtn;
        GameObject listBg = Obj("Background", listGO);
        list.m_listBackgroundTrs = listBg.transform;
        list.m_listBackground = Picture(listBg, "fp_list_bg");
        list.m_listValueBackground = Picture(Obj("ValueBackground", listBg), "fp_list_value_bg");
        list.m_songSelectorPrefab = Engine.Asset(SongSelectorPrefab);
        // A TextMesh with its own MeshRenderer, on a child named TextTest of the list.
        list.TestTextMesh = Obj("TextTest", listGO).AddComponent<TextMesh>();
        list.TestTextMesh.gameObject.AddComponent<MeshRenderer>();
        r.m_songList = list;

        CFP_Avator avator = Avator(root, cam, fpui);
        // Walls just outside the screen's edges, that a flung mascot hits.
        GameObject walls = Obj("Walls", root);
        // Each wall is 200 thick. Left and right sit at ±1060, so their inner faces are at ±960.
        // Top and bottom sit at ±640, so their inner faces are at ±540, the view's edges. The 2120
        // width covers from one side wall's outer face to the other.
        foreach (var (name, x, y, w, h) in new[] { ("Left", -1060, 0, 200, 1280), ("Right", 1060, 0, 200, 1280),
                                                  ("Top", 0, 640, 2120, 200), ("Bottom", 0, -640, 2120, 200) })
            Obj(name, walls, new Vector3(x, y, 0)).AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        // The song mover is given the mascot, the camera, the list, the tutorial, the covers'
        // parent and the preview source on the root.
        move.avator = avator;
        move.m_cam = cam;
        move._list = list;
        move.tutorial = tutorial;
        move.Set("m_cover", covers.transform).Set("m_preview", preview);
        // The sort panel receives the title button's object along with the list, mover and mascot.
        SortPanel(root, ui, list, move, avator, r.m_toTitle.gameObject);
        PageButtons(ui);
        Announcement(root);
        DoubleExp(root);
        listGO.SetActive(false);
    }

    /// <summary>
    /// Loads prefix + i for i from 0 to n - 1. For example, Arts("num_", 10) loads num_0 through
    /// num_9.
    /// </summary>
    static Sprite[] Arts(string prefix, int n)
    {
        return Enumerable.Range(0, n).Select(i => Art(prefix + i)).ToArray();
    }

    /// <summary>
    /// A number view with one picture child per digit, D0 up to D(digits - 1). It gets the ten
    /// digit sprites and the dot, slash, plus and minus sprites, and starts from an empty number.
    /// </summary>
    static CNumberView Numbers(string name, GameObject parent, int digits, float x = 0, float y = 0)
    {
        GameObject go = Obj(name, parent, new Vector3(x, y, 0));
        CNumberView n = go.AddComponent<CNumberView>();
        n.startUpNuber = "";
        n.digits = Enumerable.Range(0, digits).Select(i => Picture(Obj("D" + i, go), "digit")).ToArray();
        n.Set("numberSprite", Arts("num_", 10)).Set("dotSprite", Art("num_dot")).Set("slashSprite", Art("num_slash"))
         .Set("plusSprite", Art("num_plus")).Set("minusSprite", Art("num_minus"));
        return n;
    }

    /// <summary>
    /// A plain button with a CFP_Cover_IconBtn on the same object. The icon is given both the
    /// button and the song mover.
    /// </summary>
    static CFP_Cover_IconBtn IconButton(string name, GameObject parent, CFP_SongMove_Float move)
    {
        CUI_Button b = Button(name, parent, Vector3.zero);
        CFP_Cover_IconBtn icon = b.gameObject.AddComponent<CFP_Cover_IconBtn>();
        icon.btn = b;
        icon.songMove = move;
        return icon;
    }

    // A cover with its four lock panels: rank, package (shop), share and download.
    static CFP_Cover Cover(string name, GameObject parent, float y, CFreePlaySceneMgr mgr, CFP_SongMove_Float move, GameObject overlay, CFP_StartBtn_Anim playBtn)
    {
        GameObject go = Obj(name, parent, new Vector3(0, y, 0));
        CFP_Cover c = go.AddComponent<CFP_Cover>();
        c.cover = SR(go, "Art");
        c.smCover = SR(go, "Small");
        c.startOverlay = overlay;
        c.startBtn = playBtn;
        c.assetMgr = mgr._ref.songAseetMgr;
        // The current cover loads with priority 0, and the covers above and below with 1.
        c.loadCoverProity = name == "Current" ? 0 : 1;

        GameObject rank = Obj("Rank", go);
        c.typeFree = rank.AddComponent<CFP_CoverType_Rank>();
        // Rank uses a seven-digit number view and a separate rank label sprite.
        c.typeFree.Set("btn", IconButton("Lock", rank, move)).Set("rankNum", Numbers("RankNumber", rank, 7))
            .Set("rankSP", SR(rank, "RankLabel").transform);

        GameObject shop = Obj("Package", go);
        c.typeShop = shop.AddComponent<CFP_CoverType_Shop>();
        c.typeShop.Set("btn", IconButton("Lock", shop, move)).Set("sp", SR(shop, "PackageArt"));

        GameObject share = Obj("Share", go);
        c.typeShare = share.AddComponent<CFP_CoverType_Share>();
        GameObject dialog = Obj("Dialog", share);
        // Share has two lock buttons, Lock and LockiOS, and a dialog with Facebook, Twitter and
        // Cancel. Both the share type and the download type get a reference back to their cover.
        c.typeShare.Set("AndBtn", IconButton("Lock", share, move)).Set("iOSBtn", IconButton("LockiOS", share, move))
            .Set("Dialog", dialog).Set("FacebookBtn", Button("Facebook", dialog, new Vector3(-200, 0, 0)))
            .Set("TwitterBtn", Button("Twitter", dialog, new Vector3(200, 0, 0)))
            .Set("ShareCancel", Button("Cancel", dialog, new Vector3(0, -200, 0))).Set("cover", c);
        // The share dialog starts hidden.
        dialog.SetActive(false);

        GameObject down = Obj("Download", go);
        c.typeDownload = down.AddComponent<CFP_CoverType_Download>();
        CFP_Cover_Icon_Download icon = Obj("Icon", down).AddComponent<CFP_Cover_Icon_Download>();
        icon.download = SR(icon.gameObject, "Arrow").gameObject;
        // The Ring object holds the percent text and the circular progress bar. It sits beside the
        // Arrow sprite, and both are children of the Icon.
        icon.downloading = Obj("Ring", icon.gameObject);
        icon.percentText = Obj("Percent", icon.downloading).AddComponent<TextMesh>();
        GameObject bar = Obj("Bar", icon.downloading);
        bar.AddComponent<MeshRenderer>();
        bar.AddComponent<MeshFilter>();
        // The circle gets the MeshFilter on its own object, and readOnly is set to false.
        icon.downloaderBar = bar.AddComponent<CGeo2D_Cricle>();
        icon.downloaderBar.meshFilter = bar.GetComponent<MeshFilter>();
        icon.downloaderBar.readOnly = false;
        c.typeDownload.Set("btn", IconButton("Lock", down, move)).Set("downloadIcon", icon).Set("cover", c);
        return c;
    }

    /// <summary>
    /// The start button's animator reuses the button's own sprite renderer. It adds Base and
    /// Caption sprites and a collider on the same object.
    /// </summary>
    static CFP_StartBtn_Anim StartButton(GameObject overlay)
    {
        CUI_Button b = Button("Start", overlay, Vector3.zero);
        CFP_StartBtn_Anim a = b.gameObject.AddComponent<CFP_StartBtn_Anim>();
        a.spriteRend = b.sp;
        a.baseSP = SR(b.gameObject, "Base");
        a.captionSP = SR(b.gameObject, "Caption");
        a.coll = b.gameObject.AddComponent<BoxCollider2D>();
        return a;
    }

    /// <summary>
    /// A mod toggle whose sprites are name_0 to name_5, with six shared base sprites, mod_base_0 to
    /// mod_base_5.
    /// </summary>
    static CFP_LoopBtn Loop(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        CFP_LoopBtn b = go.AddComponent<CFP_LoopBtn>();
        b.coll = go.AddComponent<BoxCollider2D>();
        b.rend = Picture(go, name);
        b.rendBaseBtn = SR(go, "Base");
        b.sprites = Arts(name + "_", 6);
        b.baseSprite = Arts("mod_base_", 6);
        return b;
    }

    // The start overlay: the mods, the speed line and the second press of start.
    static CFP_StartOverlay StartOverlay(GameObject go, CFP_SongAssetMgr assets, Camera cam, CFP_UIAnimation fpui, CFP_StartBtn_Anim playBtn)
    {
        CFP_StartOverlay o = go.AddComponent<CFP_StartOverlay>();
        o.songAssetMgr = assets;
        o.fpui = fpui;
        o.startBtn = playBtn.GetComponent<CUI_Button>();
        o.exitCollider = go.AddComponent<BoxCollider2D>();
        GameObject mods = Obj("Mods", go);
        o.autoBtn = Loop("Auto", mods);
        o.mirrorBtn = Loop("Mirror", mods);
        o.narrowBtn = Loop("Narrow", mods);
        o.bleedBtn = Loop("Bleed", mods);
        o.accelBtn = Loop("Accel", mods);
        // Btn holds eight toggles: the five named ones first, then Mod5 to Mod7, which only live
        // in this array.
        o.Btn = new[] { o.autoBtn, o.mirrorBtn, o.narrowBtn, o.bleedBtn, o.accelBtn, Loop("Mod5", mods), Loop("Mod6", mods), Loop("Mod7", mods) };
        o.bg = SR(go, "Bg");
        o.bg2 = SR(go, "Bg2");
        o.playBtn = SR(go, "Play");
        o.flick = SR(go, "Flick").gameObject;
        o.modeCaption = SR(go, "ModeCaption");
        o.playBase = SR(go, "PlayBase");
        o.playcaption = SR(go, "PlayCaption");

        GameObject speed = Obj("Speed", go);
        CFP_SpeedlLine line = speed.AddComponent<CFP_SpeedlLine>();
        o.line = line;
        // The speed reading is built from ten, one and dot sprites, using the digit sprites
        // speed_0 to speed_9.
        line.ten = SR(speed, "Ten");
        line.one = SR(speed, "One");
        line.dot = SR(speed, "Dot");
        line.speed = SR(speed, "SpeedCaption");
        line.Number = Obj("Number", speed).transform;
        line.line = SR(speed, "Line");
        line.line2 = SR(speed, "Line2");
        line.coll = speed.AddComponent<BoxCollider2D>();
        line.digit = Arts("speed_", 10);
        GameObject knob = Obj("Btn", speed);
        Picture(knob, "speed_btn");
        CFP_SpeedBtn sb = knob.AddComponent<CFP_SpeedBtn>();
        sb.cam = cam;
        sb.line = line;
        sb.Btntransfrom = SR(knob, "Knob").transform;
        // The speed line and its knob refer to each other. The knob also gets the camera.
        line.lineBtn = sb;
        return o;
    }

    /// <summary>
    /// The song bar has two pages, Score and Achievement. Their contents are made first, then
    /// handed to CFP_SongBar by field name, and a page changer on a child is pointed back at the
    /// bar.
    /// </summary>
    static CFP_SongBar SongBar(GameObject ui)
    {
        GameObject go = Obj("SongBar", ui, new Vector3(500, -300, 0));
        CFP_SongBar bar = go.AddComponent<CFP_SongBar>();
        GameObject score = Obj("Score", go);
        GameObject ach = Obj("Achievement", go);
        CFP_NumberView_Anim high = Obj("HighScore", score).AddComponent<CFP_NumberView_Anim>();
        high.numberView = Numbers("Digits", high.gameObject, 7);
        CFP_Grade grade = Obj("Grade", score).AddComponent<CFP_Grade>();
        // One grade prefab per EGameGrade name, in enum order, named "grade_" plus the name, and a
        // separate grade_none prefab.
        grade.gradeGO = Enum.GetNames(typeof(EGameGrade)).Select(g => Engine.Asset(() => GradePrefab("grade_" + g))).ToArray();
        grade.gradeNo = Engine.Asset(() => GradePrefab("grade_none"));
        CFP_LevelName levelName = Obj("LevelName", go).AddComponent<CFP_LevelName>();
        levelName.current = SR(levelName.gameObject, "Current");
        levelName.next = SR(levelName.gameObject, "Next");
        // One level-name sprite per EMapLevelName name, in enum order.
        levelName.Set("levelNameSprite", Enum.GetNames(typeof(EMapLevelName)).Select(n => Art("level_" + n)).ToArray());
        CFP_WhiteLine white = Obj("Line", go).AddComponent<CFP_WhiteLine>();
        white.sp = Picture(white.gameObject, "fp_line");
        CFP_SongBar_Mod mod = Obj("Mods", ach).AddComponent<CFP_SongBar_Mod>();
        // Eight mod slots, each with an off sprite (mod_off_0 to mod_off_7) and an on sprite
        // (mod_on_0 to mod_on_7).
        mod.mods = Enumerable.Range(0, 8).Select(i => SR(mod.gameObject, "Mod" + i)).ToArray();
        mod.sp0 = Arts("mod_off_", 8);
        mod.sp1 = Arts("mod_on_", 8);
        bar.Set("whitLine", white).Set("m_SongName", SR(go, "NameArt")).Set("m_SongNameTextmesh", Obj("Name", go).AddComponent<TextMesh>())
           .Set("m_Author", SR(go, "AuthorArt")).Set("m_AuthorTextmesh", Obj("Author", go).AddComponent<TextMesh>())
           .Set("highScore", high).Set("fullCombo", SR(score, "FullCombo").gameObject)
           .Set("PCount", Numbers("Perfect", ach, 4)).Set("GCount", Numbers("Good", ach, 4)).Set("MCount", Numbers("Miss", ach, 4))
           .Set("grade", grade).Set("levelName", levelName).Set("authorName", SR(go, "AuthorSprite")).Set("songName", SR(go, "NameSprite"))
           .Set("scorePage", score).Set("achPage", ach).Set("achBtn", Button("Leaderboard", ach, Vector3.zero)).Set("mod", mod);
        Obj("PageChanger", go).AddComponent<CFP_PageChanger>().bar = bar;
        return bar;
    }

    /// <summary>
    /// A prefab whose CGrade shows a picture named after the prefab itself.
    /// </summary>
    static GameObject GradePrefab(string art)
    {
        GameObject go = Obj(art);
        CGrade g = go.AddComponent<CGrade>();
        g.sp = Picture(go, art);
        return go;
    }

    static CFP_LevelBtn LevelButton(GameObject ui, GameObject tutorial)
    {
        GameObject go = Obj("Level", ui, new Vector3(700, -100, 0));
        CFP_LevelBtn b = go.AddComponent<CFP_LevelBtn>();
        b.tutorial = tutorial;
        b.levelBtnSp = Enum.GetNames(typeof(EMapLevelName)).Select(n => Art("level_btn_" + n)).ToArray();
        b.levelBtnSpNo = Art("level_btn_none");
        // The three tiles take their position and start size from the same index: tile 0 at the
        // origin with size 1, tile 1 at (120, 60, 5) with 0.6, tile 2 at (200, 100, 10) with 0.4.
        b.tilesPos = new[] { new Vector3(0, 0, 0), new Vector3(120, 60, 5), new Vector3(200, 100, 10) };
        b.tilesSize = new[] { 1f, 0.6f, 0.4f };
        b.tiles = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject t = Obj("Tile" + i, go, b.tilesPos[i]);
            CFP_LevelTile tile = t.AddComponent<CFP_LevelTile>();
            tile.tile = SR(t, "Tile");
            tile.Set("lineLT", SR(t, "LT")).Set("lineRT", SR(t, "RT")).Set("lineLB", SR(t, "LB")).Set("lineRB", SR(t, "RB"));
            tile.color = t.AddComponent<CSpriteColorAssignation>();
            // The colour script is given an empty array of followers.
            tile.color.Followers = new SpriteRenderer[0];
            tile.startSize = b.tilesSize[i];
            return tile;
        }).ToArray();
        // The two-digit level number sits under the first tile.
        b.levelnumber = Obj("Number", b.tiles[0].gameObject).AddComponent<CFP_LevelNumber>();
        b.levelnumber.number = Numbers("Digits", b.levelnumber.gameObject, 2);
        b.clickEffect = SR(go, "Click");
        return b;
    }

    /// <summary>
    /// The prefab for one list row: name text, extra value text, an icon, and the sprites used for
    /// the "new" and "omega" marks.
    /// </summary>
    static GameObject SongSelectorPrefab()
    {
        GameObject go = Obj("Selector");
        CFP_SongListSelector s = go.AddComponent<CFP_SongListSelector>();
        s.m_text = Obj("Name", go).AddComponent<TextMesh>();
        s.m_extraInfo = Obj("Value", go).AddComponent<TextMesh>();
        s.Set("m_icon", SR(go, "Icon"));
        s.m_newSprite = Art("fp_new");
        s.m_OmegaSprite = Art("fp_omega");
        return go;
    }

    /// <summary>
    /// The sort button shows one "Is…" marker for each EFreePlaySort name. The panel holds one
    /// button per EFreePlaySort value, and every panel button shares the sort button's click sound.
    /// </summary>
    static void SortPanel(GameObject root, GameObject ui, CFP_SongList list, CFP_SongMove_Float move, CFP_Avator avator, GameObject title)
    {
        CUI_Button sortButton = Button("Sort", ui, new Vector3(-860, 300, 0));
        CFP_SortBtn sort = sortButton.gameObject.AddComponent<CFP_SortBtn>();
        sort.button = sortButton;
        sort.songlist = list;
        sort.clickSound = Sound("fp_click", 0.2f);
        sort.sortTypeGO = Enum.GetNames(typeof(EFreePlaySort)).Select(n => SR(sortButton.gameObject, "Is" + n).gameObject).ToArray();

        // The panel sits at z = -50 on the root, not under UI.
        GameObject go = Obj("SortPanel", root, new Vector3(500, 0, -50));
        CFP_SortPanel panel = go.AddComponent<CFP_SortPanel>();
        sort.panel = panel;
        panel.songlist = list;
        panel.btn = sort;
        panel.songListMove = move;
        panel.avator = avator;
        panel.titleBtn = title;
        panel.selector = SR(go, "Selector").transform;
        panel.toTop = Button("Top", go, new Vector3(0, 300, 0));
        panel.toButtom = Button("Bottom", go, new Vector3(0, -300, 0));
        // The back button takes the title button's x and y, at z = -50, and starts hidden.
        panel.backBtn = Button("SortBack", root, new Vector3(-860, 480, -50));
        panel.backBtn.gameObject.SetActive(false);
        Obj("Outside", go).AddComponent<CFP_SortPanel_HitArea>().sortPanel = panel;
        panel.sortBtns = Enum.GetValues(typeof(EFreePlaySort)).Cast<EFreePlaySort>().Select(t =>
        {
            CUI_Button b = Button(t.ToString(), go, Vector3.zero);
            CFP_SortPanelBtn pb = b.gameObject.AddComponent<CFP_SortPanelBtn>();
            pb.sortPanel = panel;
            pb.sortType = t;
            pb.button = b;
            pb.up_sp = SR(b.gameObject, "Up");
            pb.down_sp = SR(b.gameObject, "Down");
            pb.m_clickSong = sort.clickSound;
            return pb;
        }).ToArray();
        // The panel's animation script gets the panel's base sprite and its transform, and refers
        // to the same list, panel and song mover.
        CFP_SortPanelAnim anim = go.AddComponent<CFP_SortPanelAnim>();
        anim.basePanel = SR(go, "Panel");
        anim.basePanelTrs = anim.basePanel.transform;
        anim.songlist = list;
        anim.sortPanel = panel;
        anim.songmove = move;
        panel.anim = anim;
        // The sort panel starts inactive.
        go.SetActive(false);
    }

    static void PageButtons(GameObject ui)
    {
        CUI_Button menu = Button("Menu", ui, new Vector3(860, 480, 0));
        CFP_PageBtn page = menu.gameObject.AddComponent<CFP_PageBtn>();
        page.menuBtn = menu;
        page.normal = Button("Regular", menu.gameObject, Vector3.zero);
        page.extra = Button("Extra", menu.gameObject, Vector3.zero);
        page.special = Button("Event", menu.gameObject, Vector3.zero);
        page.store = Button("Store", menu.gameObject, Vector3.zero);
        page.pageBtn = menu.gameObject.AddComponent<CUI_PageBtn>();
        // The page button's sprites follow the order Regular, Extra, Event, Store. All four
        // sub-buttons sit at the menu button's centre.
        page.pageBtn.btns = new[] { page.normal.sp, page.extra.sp, page.special.sp, page.store.sp };
        page.clickSound = Sound("fp_click", 0.2f);
        page.BlockSound = Sound("fp_block", 0.2f);

        GameObject name = Obj("PageName", ui, new Vector3(0, 480, 0));
        CFP_PageTypeName n = name.AddComponent<CFP_PageTypeName>();
        n.regularSP = SR(name, "Regular").gameObject;
        n.extraSP = SR(name, "Extra").gameObject;
        n.eventSP = SR(name, "Event").gameObject;
        // All three page-name sprites start hidden.
        n.regularSP.SetActive(false);
        n.extraSP.SetActive(false);
        n.eventSP.SetActive(false);
    }

    // The mascot with its speech bubble, whose button opens the full player info (its pages hold the avatar page).
    static CFP_Avator Avator(GameObject root, Camera cam, CFP_UIAnimation fpui)
    {
        GameObject go = Obj("Avator", root, new Vector3(-700, -400, 0));
        CFP_Avator a = go.AddComponent<CFP_Avator>();
        // A Rigidbody2D and a BoxCollider2D let the mascot move and collide with the walls around
        // the view.
        a.m_rigidbody = go.AddComponent<Rigidbody2D>();
        GameObject look = AvatorLook("Look");
        // Passing false keeps the look's local position and rotation, so it sits at the mascot's
        // origin.
        look.transform.SetParent(go.transform, false);
        CAvatorBehavior behaviour = look.GetComponent<CAvatorBehavior>();
        behaviour.avator = a;

        GameObject frameGO = Obj("AvatorFrame", root, true);
        CFP_AvatorFrame frame = frameGO.AddComponent<CFP_AvatorFrame>();
        frame.avator = a;
        GameObject body = Obj("Body", frameGO, true);
        GameObject wrap = Obj("Wrap", body, true);
        GameObject box = Obj("Frame", wrap, true);
        frame.content = Obj("Content", box, true).AddComponent<CFP_AvatorContent>();
        frame.content.playerInfoBtn = Button("PlayerInfo", frame.content.gameObject, Vector3.zero);
        frame.content.frame = frame;
        frame.content.fpui = fpui;
        frame.triangle = Obj("Triangle", box, true).AddComponent<Image>();
        // PlayerInfo builds the full player info and returns its avatar page through the out
        // parameter.
        frame.fullplayerInfo = PlayerInfo(root, frame, fpui, out CFP_AvatorPage page);
        frame.Set("body", body.transform).Set("wrap", wrap.transform).Set("frame", box.transform).Set("arrowTran", Obj("Arrow", box, true).transform);

        // InfoAvator is placed under the first child of the player info's pages, so pages must
        // already hold at least one child.
        a.Set("avatorBehaviour", behaviour).Set("frame", frame).Set("m_camera", cam).Set("m_collider", go.AddComponent<BoxCollider2D>())
         .Set("PlayerInfoInfoTrs", Obj("InfoAvator", frame.fullplayerInfo.pages.GetChild(0).gameObject, true).transform)
         .Set("PlayerInfoAvatorTrs", Obj("PageAvator", page.gameObject, true).transform).Set("avatorPage", page);
        return a;
    }

    // An avatar's look (its prefab): the behaviour that animates it.
    static GameObject AvatorLook(string name)
    {
        GameObject go = Obj(name);
        CAvatorBehavior b = go.AddComponent<CAvatorBehavior>();
        b.anim = go.AddComponent<Animator>();
        Picture(go, name);
        return go;
    }

    // The avatar page (a page of the player info): the owned avatars' buttons, the equipped one's name and skills.
    static CFP_AvatorPage AvatorPage(GameObject parent)
    {
        GameObject pageGO = Obj("AvatorPage", parent, true);
        CFP_AvatorPage page = pageGO.AddComponent<CFP_AvatorPage>();
        page.view = (RectTransform)Obj("View", pageGO, true).transform;
        page.AvatorName = Obj("Name", pageGO, true).AddComponent<Text>();
        // There are three skill slots, each with type, info and description texts and an empty
        // marker. The four arrays line up by index.
        page.SKillType = Enumerable.Range(0, 3).Select(i => Obj("SkillType" + i, pageGO, true).AddComponent<Text>()).ToArray();
        page.SKillInfo = Enumerable.Range(0, 3).Select(i => Obj("SkillInfo" + i, pageGO, true).AddComponent<Text>()).ToArray();
        page.SKillDesc = Enumerable.Range(0, 3).Select(i => Obj("SkillDesc" + i, pageGO, true).AddComponent<Text>()).ToArray();
        page.SKillEmpty = Enumerable.Range(0, 3).Select(i => Obj("SkillEmpty" + i, pageGO, true)).ToArray();
        page.AvatorBtnPF = Engine.Asset(AvatorButtonPrefab);
        // The empty avatar slot is a bare object with no components added.
        page.EmptyAvatorBtnPF = Engine.Asset(() => Obj("EmptyAvator", null, true));
        return page;
    }

    static GameObject AvatorButtonPrefab()
    {
        GameObject go = Obj("AvatorButton", null, true);
        CFP_Avator_Btn b = go.AddComponent<CFP_Avator_Btn>();
        b.baseImage = go.AddComponent<Image>();
        b.flick = SR(go, "Flick");
        b.selectedFrame = Obj("Selected", go, true).AddComponent<Image>();
        b.selectedFrameAnim = Obj("SelectedAnim", go, true).AddComponent<Image>();
        b.front = Obj("Front", go, true).AddComponent<Image>();
        // The UIButton component is set with b as its target and "Pressed" as its method name.
        go.AddComponent<UIButton>().Set("target", b).Set("method", "Pressed");
        return go;
    }
}
