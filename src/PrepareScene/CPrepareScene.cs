/*
 * Runs the first scene. If a save exists, it loads and checks it and then moves on to the start-up
 * scene. If no save exists, it shows a first-run panel where the player picks a language and then
 * a new or cloud save. A save counts as valid only when Load succeeds and the identifiers of its
 * two system-info records match; otherwise two YES/NO boxes either rebuild the save or quit.
 * saveType carries the save choice from the option buttons to the confirm handler, and both the
 * new-save and declined-cloud paths end in enterIntro.
 */
using UnityEngine;
using System;
using UnityEngine.CrashLog;

public class CPrepareScene : MonoBehaviour {
    public Sprite enterStarUp;
    public CUI_Button eng;
    public CUI_Button zh;
    public CUI_Button jp;
    public CUI_Button langOK;
    public CUI_Button newSave;
    public CUI_Button oldSave;
    public CUI_Button saveOK;
    /// <summary>
    /// Starts at 0 and is set by the option buttons: 1 is a new local save, 2 is loading from the
    /// cloud. The confirm handler acts only on these two values.
    /// </summary>
    private int saveType;
    public GameObject frist;
    public Animation anim;


    /// <summary>
    /// Keeps the screen awake and caps the frame rate at 60. Crash reporting and the Google Play
    /// Games manager are set up here, before Start, so loadCloud can authenticate later.
    /// </summary>
    void Awake() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", String.Empty, String.Empty);
        CGooglePlayGameMgr.SetUp();
    }

    void Start() {
        if (CGlobalMgr.SaveMgr.exist()) {
            frist.SetActive(false);
            bool success = CGlobalMgr.SaveMgr.Load();
            if (success) {
                // The save is treated as corrupted when its two system-info identifiers differ,
                // even if Load reported success.
                if (CGlobalMgr.SaveMgr.saveData.sysinfo0.identifier !=
                    CGlobalMgr.SaveMgr.saveData.sysinfo1.identifier) {
                    success = false;
                }
            }
            if (!success) {
                CUILayer.MessageBox(CMultiLangMgr.getString("_error_save_corrupted"), CUI_MessageBox.MB_Type.YES_NO,
                    (mb, yes) => {
                        // The first box is dismissed before the confirmation opens. Answering no
                        // to either box quits the application.
                        mb.Dismiss();
                        if (yes == CUI_MessageBox.MB_ActionType.YES) {
                            CUILayer.MessageBox(CMultiLangMgr.getString("_mess_save_recreate_confirm"),
                                CUI_MessageBox.MB_Type.YES_NO, (mb2, yes2) => {
                                    if (yes2 == CUI_MessageBox.MB_ActionType.YES) {
                                        // Renew followed by Save overwrites the bad data with a
                                        // fresh save before the start-up scene loads.
                                        CGlobalMgr.SaveMgr.Renew();
                                        CGlobalMgr.SaveMgr.Save();
                                        CGlobalMgr.StartUp.load(gameObject, null, enterStarUp);
                                    } else {
                                        Application.Quit();
                                    }
                                    mb2.Dismiss();
                                });
                        } else {
                            Application.Quit();
                        }
                    });
            } else {
                CGlobalMgr.StartUp.load(gameObject, null, enterStarUp);
            }
        } else {
            // No save yet. Each language button shows itself at full alpha, dims the other two to
            // 0.4 alpha, and enables langOK.
            frist.SetActive(true);
            zh.onPressedEvent += delegate {
                CGlobalMgr.SaveMgr.saveData.Setting.Language = ELanguage.zh_tw;
                zh.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                eng.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                jp.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                langOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                langOK.setEnable(true);
            };
            eng.onPressedEvent += delegate {
                CGlobalMgr.SaveMgr.saveData.Setting.Language = ELanguage.en;
                eng.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                zh.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                jp.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                langOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                langOK.setEnable(true);
            };
            jp.onPressedEvent += delegate {
                CGlobalMgr.SaveMgr.saveData.Setting.Language = ELanguage.jp;
                jp.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                eng.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                zh.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                langOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                langOK.setEnable(true);
            };
            // langOK starts dimmed and disabled, so the panel cannot advance until a language is
            // pressed. Its handler also checks that the language is not none before playing the
            // animation.
            langOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
            langOK.setEnable(false);
            langOK.onPressedEvent += delegate {
                if (CGlobalMgr.SaveMgr.saveData.Setting.Language != ELanguage.none) {
                    anim.Play();
                }
            };

            newSave.onPressedEvent += delegate {
                newSave.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                oldSave.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                saveOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                saveOK.setEnable(true);
                saveType = 1;
            };
            oldSave.onPressedEvent += delegate {
                oldSave.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                newSave.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                saveOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                saveOK.setEnable(true);
                saveType = 2;
            };

            saveOK.sp.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
            saveOK.setEnable(false);
            saveOK.onPressedEvent += delegate {
                // Both branches disable all three save buttons first, so repeated presses cannot
                // start a second save or login while the flow runs.
                if (saveType == 1) {
                    newSave.setEnable(false);
                    oldSave.setEnable(false);
                    saveOK.setEnable(false);
                    CGlobalMgr.SaveMgr.Save();
                    enterIntro();
                }
                if (saveType == 2) {
                    newSave.setEnable(false);
                    oldSave.setEnable(false);
                    saveOK.setEnable(false);
                    // AutoLoginGPG is stored and saved before authentication begins.
                    CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG = true;
                    CGlobalMgr.SaveMgr.Save();
                    loadCloud();
                }
            };
        }
    }

    /// <summary>
    /// On success it goes straight to the start-up scene. On failure it asks whether to retry: YES
    /// reruns SetUp and calls loadCloud again, with no retry limit. NO saves locally and continues
    /// to enterIntro.
    /// </summary>
    void loadCloud() {
        CGooglePlayGameMgr.Authenticate((res) => {
            if (res) {
                CGlobalMgr.StartUp.load(gameObject, null, enterStarUp);
            } else {
                CUILayer.MessageBox(CMultiLangMgr.getString("_mess_sync_retry"), CUI_MessageBox.MB_Type.YES_NO,
                    (mb, yes) => {
                        mb.Dismiss();
                        if (yes == CUI_MessageBox.MB_ActionType.YES) {
                            CGooglePlayGameMgr.SetUp();
                            loadCloud();
                        } else {
                            CGlobalMgr.SaveMgr.Save();
                            enterIntro();
                        }
                    }, true);
            }
        }, true, true);
    }

    void enterIntro() {
        // Shows an OK notice first, then asks whether to enter the tutorial.
        CUILayer.MessageBox(CMultiLangMgr.getString("_mess_unsyn"), CUI_MessageBox.MB_Type.OK, (m, y) => {
            m.Dismiss();
            CUILayer.MessageBox(CMultiLangMgr.getString("_mess_enter_intro"), CUI_MessageBox.MB_Type.YES_NO,
                (mb, yes) => {
                    if (yes == CUI_MessageBox.MB_ActionType.YES) {
                        // Before the tutorial map loads with this object, it turns on LAuto, RAuto
                        // and PAuto, sets BGAnimMode to BGA_ON and speed to 0.6, then saves.
                        var mod = CGlobalMgr.SaveMgr.saveData.Mod_Other;
                        mod.LAuto = true;
                        mod.RAuto = true;
                        mod.PAuto = true;
                        mod.BGAnimMode = mod.BGA_ON;
                        mod.speed = 0.6f;
                        CGlobalMgr.SaveMgr.Save();

                        CGlobalMgr.MapPlayer.load("_map_tutorial", gameObject, null, null, mod);
                    } else if (yes == CUI_MessageBox.MB_ActionType.NO) {
                        CGlobalMgr.StartUp.load(gameObject, null, enterStarUp);
                    }
                    mb.Dismiss();
                });
        });
    }
}
