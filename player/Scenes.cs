// The scenes and prefabs of the game, built in code: the objects, the project's components and the
// serialized fields that the scripts look up or bind, and no others.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Each scene builder is registered under the name that SceneManager.LoadScene later uses.
    /// Program calls this before loading any scene. MapAssets and BackgroundAssets register
    /// resources instead of scenes.
    /// </summary>
    public static void RegisterAll()
    {
        Engine.RegisterScene("Prepare", Prepare);
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("FreePlaySelection", FreePlaySelection);
        Engine.RegisterScene("Shop", Shop);
        Engine.RegisterScene("MapPlayer", MapPlayer);
        Engine.RegisterScene("MapEditor", MapEditor);
        MapAssets();
        BackgroundAssets();
        Engine.RegisterScene("StartUp", StartUp);
    }

    // The first scene: the global managers (kept across scenes), the UI layer with its message boxes,
    // the sound effects, and the first-launch language and save choice.
    static void Prepare()
    {
        // The global managers are built as part of Prepare, so loading Prepare brings them along.
        Globals();

        GameObject root = Obj("Prepare");
        Obj("Camera", root).AddComponent<Camera>().tag = "MainCamera";
        CPrepareScene scene = root.AddComponent<CPrepareScene>();
        scene.enterStarUp = Art("bg_startup");
        GameObject first = Obj("First", root);
        scene.frist = first;
        GameObject lang = Obj("Language", first);
        scene.eng = Button("eng", lang, new Vector3(-3, 0, 0));
        scene.zh = Button("zh", lang, new Vector3(0, 0, 0));
        scene.jp = Button("jp", lang, new Vector3(3, 0, 0));
        scene.langOK = Button("OK", lang, new Vector3(0, -3, 0));
        // The Save panel is a second child of First, 20 units to the right of Language. The
        // buttons are placed relative to their panel.
        GameObject save = Obj("Save", first, new Vector3(20, 0, 0));
        scene.newSave = Button("New", save, new Vector3(-2, 0, 0));
        scene.oldSave = Button("Old", save, new Vector3(2, 0, 0));
        scene.saveOK = Button("OK", save, new Vector3(0, -3, 0));
        // First carries the one-second LanguageToSave clip. With playAutomatically off, it plays
        // only when CPrepareScene starts it through anim.
        scene.anim = first.AddComponent<Animation>();
        scene.anim.playAutomatically = false;
        scene.anim.clip = Clip("LanguageToSave", 1f);
    }

    /// <summary>Prepare's global part, also built first when the player starts at another scene.</summary>
    public static void Globals()
    {
        GlobalMgr();
        UILayer();
        GameObject sfx = Obj("SFX");
        // The sound-effect manager and its single AudioSource share one object.
        sfx.AddComponent<CSFX_Mgr>().m_audio = sfx.AddComponent<AudioSource>();
        // Turned off so the source stays silent until the manager plays something.
        sfx.GetComponent<AudioSource>().playOnAwake = false;
    }

    /// <summary>A start at another scene: Prepare's global part, the title start's bundle manager set up against the bundle server, then the scene.</summary>
    public static void StartAt(string scene)
    {
        Engine.Build(Globals);
        bool ready = false;
        // Runs the bundle manager's initialisation as a coroutine on the global manager, and sets
        // ready once it has finished.
        CGlobalMgr.get().StartCoroutine(Then(CGlobalMgr.AssetBundleManagerUI.Initialize(), () => ready = true));
        while (!ready) Engine.Frames(1);
        // The scene is loaded additively, so the global objects built above stay loaded.
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Inside a Unity coroutine, yielding another IEnumerator runs it as a nested coroutine. So
    /// then() runs only after first has completed.
    /// </summary>
    static System.Collections.IEnumerator Then(System.Collections.IEnumerator first, System.Action then)
    {
        yield return first;
        then();
    }

    /// <summary>
    /// Puts the save dependencies, the servers, the news, the code server and the bundle manager on
    /// one GlobalMgr object. The last three are handed to CGlobalMgr by field name, and the URLs
    /// are built on LocalServers.Url.
    /// </summary>
    static void GlobalMgr()
    {
        GameObject go = Obj("GlobalMgr");
        go.AddComponent<CSaveDep0>().Set("PasswordHash", "dnxSavePw0").Set("SaltKey", "dnxSalt0Key").Set("VIKey", "@1B2c3D4e5F6g7H8");
        go.AddComponent<CSaveDep1>().Set("A", "dnxSalt1Key").Set("B", "dnxSavePw1").Set("C", "@2C3d4E5f6G7h8I9")
          .Set("_A", 0x5A3C).Set("_B", 0x2F17).Set("_C", 0x6B21).Set("_L", 0x3D2A1F0EL).Set("_FULL", 1907).Set("_FREE", 503).Set("_NOAC", "NOAC");
        go.AddComponent<CSaveDep2>().Set("A", "dnxSalt2Key").Set("B", "dnxSavePw2").Set("C", "@3D4e5F6g7H8i9J0")
          .Set("_A", 0x4C2B).Set("_B", 0x1E36).Set("_C", 0x7A15).Set("_D", 21).Set("_L", 0x2C1B0F3EL).Set("_FULL", 2311).Set("_FREE", 617).Set("_NOAC", "NOAC");
        CServer server = go.AddComponent<CServer>();
        server.c4id = go.AddComponent<C4ID>();
        server.dnx = go.AddComponent<CDynamixServer>();
        CGlobalMgr mgr = go.AddComponent<CGlobalMgr>();
        mgr.Set("server", server);
        C4News news = go.AddComponent<C4News>();
        news.newsUrl = LocalServers.Url + "news";
        mgr.Set("c4news", news);
        CDnxCodeServer code = go.AddComponent<CDnxCodeServer>();
        // The URL templates keep {0} for the code and {1} for the order.
        code.addEntryUrl = LocalServers.Url + "code/entry?code={0}&order={1}";
        code.commitCodeUrl = LocalServers.Url + "code/commit?code={0}&order={1}";
        AssetBundleManagerUI bundles = go.AddComponent<AssetBundleManagerUI>();
        bundles.andReleaseServerURL = LocalServers.Url + "bundles/";
        bundles.andReleaseServerVersionLink = LocalServers.Url + "bundles/version";
        mgr.Set("assetBundleManagerUI", bundles);
    }

    static void UILayer()
    {
        GameObject go = Obj("UILayer");
        GameObject canvas = Obj("Canvas", go, true);
        GameObject cam = Obj("UICamera", go);
        cam.AddComponent<Camera>();
        // The two message-box prefabs are stored as assets on CUILayer, so it can create boxes
        // from them later.
        go.AddComponent<CUILayer>().Set("canvasGO", canvas).Set("cameraGO", cam)
          .Set("messageBoxPf", Engine.Asset(MessageBoxPrefab)).Set("messageBoxLoadingPf", Engine.Asset(LoadingBoxPrefab));
    }

    /// <summary>
    /// Builds the message box with Yes at x = -200, No at x = 200 and Ok at the centre of its
    /// frame. The box script and its animator are given the same frame, text and buttons.
    /// </summary>
    static GameObject MessageBoxPrefab()
    {
        GameObject go = Obj("MessageBox", null, true);
        var mb = go.AddComponent<CUI_MessageBoxWithBtn>();
        var anim = go.AddComponent<CUI_MessageBox_Anim>();
        GameObject frame = Obj("Frame", go, true);
        GameObject text = Obj("Text", frame, true);
        GameObject yes = UIButton("Yes", frame, mb, "Yes");
        yes.transform.localPosition = new Vector3(-200, 0, 0);
        GameObject no = UIButton("No", frame, mb, "No");
        no.transform.localPosition = new Vector3(200, 0, 0);
        GameObject ok = UIButton("Ok", frame, mb, "Ok");
        // The Text and the Image are added to text and frame inside this chain. The animator's
        // GetComponent calls below depend on that, so this chain must stay first.
        mb.Set("box", frame.transform).Set("uiText", text.AddComponent<Text>()).Set("frame", frame.AddComponent<Image>())
          .Set("ynSP", Art("mb_yes_no")).Set("okSP", Art("mb_ok")).Set("noSP", Art("mb_none"))
          .Set("YesBtn", yes).Set("NoBtn", no).Set("OkBtn", ok).Set("anim", anim);
        anim.Set("mb", mb).Set("Frame", frame.transform).Set("FrameImage", frame.GetComponent<Image>())
            .Set("YesBtn", yes.transform).Set("YesImage", yes.GetComponent<Image>())
            .Set("NoBtn", no.transform).Set("NoImage", no.GetComponent<Image>())
            .Set("OkBtn", ok.transform).Set("OkImage", ok.GetComponent<Image>())
            .Set("TextRect", text.transform).Set("text", text.GetComponent<Text>());
        return go;
    }

    /// <summary>
    /// Same layout as the message box without buttons, plus a loading icon that only the animator
    /// refers to.
    /// </summary>
    static GameObject LoadingBoxPrefab()
    {
        GameObject go = Obj("LoadingBox", null, true);
        var mb = go.AddComponent<CUI_MessageBoxLoading>();
        var anim = go.AddComponent<CUI_MessageBox_AnimLoading>();
        GameObject frame = Obj("Frame", go, true);
        GameObject text = Obj("Text", frame, true);
        GameObject icon = Obj("LoadingIcon", frame);
        mb.Set("box", frame.transform).Set("uiText", text.AddComponent<Text>()).Set("frame", frame.AddComponent<Image>()).Set("anim", anim);
        anim.Set("mb", mb).Set("Frame", frame.transform).Set("FrameImage", frame.GetComponent<Image>())
            .Set("TextRect", text.transform).Set("text", text.GetComponent<Text>()).Set("loadingIcon", Picture(icon, "loading_icon"));
        return go;
    }

    // The loading screen between scenes: its FadeIn clip tells CLoadScene to unload the old scene and load
    // the next; its FadeOut clip tells it to go on to the next scene.
    static void Loading()
    {
        GameObject go = Obj("Loading");
        GameObject bg = Obj("Background", go);
        go.AddComponent<CLoadScene>().backgroundRenderer = bg.AddComponent<SpriteRenderer>();
        // An Animator controller with three states. Idle has no clip, so the screen stays still
        // until FadeIn or FadeOut is entered.
        var controller = new RuntimeAnimatorController { name = "Loading" };
        controller.AddState("Idle", null, false);
        // Both clips last 0.5 s and fire their event at 0.5 s, which is their last moment.
        controller.AddState("FadeIn", Clip("FadeIn", 0.5f, (0.5f, "startUnload")), false);
        controller.AddState("FadeOut", Clip("FadeOut", 0.5f, (0.5f, "startNextScene")), false);
        go.AddComponent<Animator>().runtimeAnimatorController = controller;
    }
}
