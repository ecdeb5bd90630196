// The title scene (StartUp): title with start, setting and credit buttons, the setting page, the credit page,
// the bundle download's message and bar; its Animator moves between the pages by Title2Setting / Title2Credit.
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Builds the title scene under one root: camera, title music, an Animator for the three pages,
    /// the title buttons, the downloader, the setting page and the credit page, and wires each
    /// script to the others by reference.
    /// </summary>
    static void StartUp()
    {
        GameObject root = Obj("StartUpRoot");
        // Tagged MainCamera so that Camera.main finds it.
        Obj("Camera", root).AddComponent<Camera>().tag = "MainCamera";
        AudioSource bgm = root.AddComponent<AudioSource>();
        bgm.clip = Sound("bgm_title", 120f);
        bgm.loop = true;
        // With playOnAwake off, the title music starts only when some script calls Play.
        bgm.playOnAwake = false;

        var controller = new RuntimeAnimatorController { name = "StartUp" };
        controller.AddState("Title", Clip("Title", 0.5f), false);
        controller.AddState("Setting", Clip("Setting", 0.5f), false);
        controller.AddState("Credit", Clip("Credit", 0.5f), false);
        // Each trigger serves both directions of its pair, told apart by the last argument: true
        // goes from Title to the page, false goes back to Title.
        controller.AddTransition("Title", "Setting", "Title2Setting", true);
        controller.AddTransition("Setting", "Title", "Title2Setting", false);
        controller.AddTransition("Title", "Credit", "Title2Credit", true);
        controller.AddTransition("Credit", "Title", "Title2Credit", false);
        Animator anim = root.AddComponent<Animator>();
        anim.runtimeAnimatorController = controller;

        // The title sits at the origin, with the setting page 20 to its right and the credit page
        // 20 to its left.
        GameObject title = Obj("Title", root);
        GameObject onTop = Obj("OnTop", title, new Vector3(0, 3, 0));
        Picture(onTop, "title_logo");
        CUI_Button start = Button("Start", title, new Vector3(0, -2, 0));
        CUI_Button setting = Button("Setting", title, new Vector3(-6, -4, 0));
        CUI_Button credit = Button("Credit", title, new Vector3(6, -4, 0));
        GameObject message = Obj("Message", title, new Vector3(0, -3, 0));
        GameObject bar = Obj("DownloadBar", title, new Vector3(0, -4, 0));
        CStartUp_DownloadBar downloadBar = bar.AddComponent<CStartUp_DownloadBar>();
        // setProgress scales this Fill child on x between 0 and 1, so it stretches about its own
        // origin.
        downloadBar.bar = Picture(Obj("Fill", bar), "download_bar").transform;
        // The bar and, further down, the message both start inactive.
        bar.SetActive(false);

        // The start button's script and the setting page both get this same downloader.
        CStartUp_Downloader downloader = root.AddComponent<CStartUp_Downloader>();
        downloader._loadingBar = downloadBar;
        downloader._startBTN = start.gameObject;
        downloader._message = message.AddComponent<TextMesh>();
        downloader.credit = credit;
        downloader.setting = setting;
        downloader.onTop = onTop;
        message.SetActive(false);

        var startBtn = start.gameObject.AddComponent<CStartScene_startBTN>();
        startBtn.btn = start;
        startBtn.downloader = downloader;
        setting.gameObject.AddComponent<CStartUpScene_settingBTN>().btn = setting;
        credit.gameObject.AddComponent<CStartUpScene_creditBTN>().btn = credit;

        // One Back button serves both the manager, as backToTitleConfirmButton, and the setting
        // page, as backBtn.
        CUI_Button back = Button("Back", root, new Vector3(-8, 4, 0));
        root.AddComponent<CStartScene_Mgr>().Set("m_anim", anim).Set("backToTitleConfirmButton", back);

        GameObject page = Obj("SettingPage", root, new Vector3(20, 0, 0));
        CStartUp_Setting s = page.AddComponent<CStartUp_Setting>();
        s.downloader = downloader;
        s.backBtn = back;
        // The last argument is the label's text ID, which is passed on to Labelled.
        s.toogleBGA = Toggle("BGA", page, new Vector3(0, 3, 0), "_setting_BGA_Enable");
        s.toogleEffect = Toggle("Effect", page, new Vector3(0, 2, 0), "_setting_Effect_Enable");
        s.toogleGPGAutoLog = Toggle("GPGAutoLogin", page, new Vector3(0, 1, 0), "_setting_GPG_Autologin");
        s.calibrateBtn = Labelled(Button("Calibrate", page, new Vector3(0, 0, 0)), "_setting_calibration");
        s.restoreBtn = Labelled(Button("Restore", page, new Vector3(0, -1, 0)), "_setting_restore_purchase");
        s.download_all = Labelled(Button("DownloadAll", page, new Vector3(0, -2, 0)), "_setting_download_all");
        s.clear_all = Labelled(Button("ClearAll", page, new Vector3(0, -3, 0)), "_setting_clear_all");
        GameObject lang = Obj("Language", page, new Vector3(0, -4, 0));
        s.langBtnEng = Button("eng", lang, new Vector3(-3, 0, 0));
        s.langBtnZH = Button("zh", lang, new Vector3(0, 0, 0));
        s.langBtnJp = Button("jp", lang, new Vector3(3, 0, 0));

        Picture(Obj("CreditPage", root, new Vector3(-20, 0, 0)), "credit");
    }

    // A setting's text in the chosen language.
    static T Labelled<T>(T control, string id) where T : Component
    {
        // The label is a child 4 to the left of the control, so it moves with it;
        // CMultiLang_TextMesh is given its TextMesh and the text ID.
        GameObject label = Obj("Label", control.gameObject, new Vector3(-4, 0, 0));
        CMultiLang_TextMesh text = label.AddComponent<CMultiLang_TextMesh>();
        text.sp = label.AddComponent<TextMesh>();
        text.ID = id;
        // Returning the control lets callers wrap a constructor call inline.
        return control;
    }

    // An on/off switch: its knob slides between the two ends.
    static CToogleBtn Toggle(string name, GameObject parent, Vector3 position, string label)
    {
        GameObject go = Obj(name, parent, position);
        GameObject knob = Obj("Knob", go);
        CToogleBtn toggle = go.AddComponent<CToogleBtn>();
        // Arguments run left to right, so Picture has already dressed the knob when GetComponent
        // reads its SpriteRenderer for the up sprite; for the BGA switch the art is BGA_knob_up
        // and BGA_knob_down.
        toggle.Set("_button", Picture(knob, name + "_knob_up")).Set("_buttonUp", knob.GetComponent<SpriteRenderer>().sprite)
              .Set("_buttonDown", Art(name + "_knob_down")).Set("_renderer", go.AddComponent<MeshRenderer>());
        // The label goes on the switch, not on its knob.
        return Labelled(toggle, label);
    }
}
