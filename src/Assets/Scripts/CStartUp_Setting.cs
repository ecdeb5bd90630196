/*
 * Sets up the start-screen settings panel. At Start it reads the saved player setting to set each
 * toggle and the look of the language buttons, then hooks handlers to every toggle and button.
 * Toggle and language handlers write straight into CGlobalMgr.SaveMgr.saveData.Setting.
 * Calibration, restore, download-all and clear-all run only after CStartScene_Mgr reports
 * setUpEnd. Download-all uses the linked CStartUp_Downloader in its download-everything mode.
 */
using UnityEngine;

public class CStartUp_Setting : MonoBehaviour
{
    public CStartUp_Downloader downloader;
    public CToogleBtn toogleBGA;
    public CToogleBtn toogleEffect;
    public CToogleBtn toogleGPGAutoLog;
    public CUI_Button calibrateBtn;
    public CUI_Button restoreBtn;
    public CUI_Button download_all;
    public CUI_Button clear_all;
    public CUI_Button backBtn;

    public CUI_Button langBtnZH;
    public CUI_Button langBtnEng;
    public CUI_Button langBtnJp;


    // Use this for initialization
    void Start()
    {
        CSaveFactory2.PlayerSetting ps = CGlobalMgr.SaveMgr.saveData.Setting;

        // BGA is stored as one of two values, BGA_ON or BGA_OFF. The toggle shows on only when the
        // value equals BGA_ON, and the handler maps the bool back to one of the two.
        toogleBGA.setToogle(ps.EnableBGA == ps.BGA_ON, false);

        toogleBGA.onToogleEvent += (bool toogle) =>
        {
            CGlobalMgr.SaveMgr.saveData.Setting.EnableBGA = toogle ? CGlobalMgr.SaveMgr.saveData.Setting.BGA_ON : CGlobalMgr.SaveMgr.saveData.Setting.BGA_OFF;
        };



        toogleEffect.setToogle(ps.EnableEffect, false);
        toogleEffect.onToogleEvent += (bool toogle) =>
        {
            CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect = toogle;
        };


        calibrateBtn.onPressedEvent += () =>
        {

            // Presses are ignored until startup setup has ended; the same guard wraps restore,
            // download-all and clear-all.
            if (CSingleton<CStartScene_Mgr>.Instance.setUpEnd)
            {

                // Calibration runs with L and R on auto, P manual, background animation on and
                // speed 1. The data is saved before the calibration map is loaded under
                // StartUpRoot with these mods.
                CSaveFactory2.MapMod mm = CGlobalMgr.SaveMgr.saveData.Mod_Other;
                mm.LAuto = true;
                mm.RAuto = true;
                mm.PAuto = false;
                mm.BGAnimMode = mm.BGA_ON;
                mm.speed = 1;

                CGlobalMgr.SaveMgr.Save();
                CGlobalMgr.MapPlayer.load("_map_calibration", GameObject.Find("StartUpRoot"), null, null, mm);
            }
        };

        restoreBtn.onPressedEvent += () =>
        {
            if (CSingleton<CStartScene_Mgr>.Instance.setUpEnd)
            {
                // The wait box has no buttons and stays up until the restore callback dismisses
                // it. An error box follows only when the result is false.
                CUI_MessageBox mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_mess_wait"));

                CGlobalMgr.ShopMgr.RestorePurchase((match, result) =>
                {
                    mb.Dismiss();
                    if (!result)
                    {
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                    }
                });

            }



        };

        download_all.onPressedEvent += () =>
        {
            if (CSingleton<CStartScene_Mgr>.Instance.setUpEnd)
            {
                CUILayer.MessageBox(CMultiLangMgr.getString("_mess_download_alldata"), CUI_MessageBox.MB_Type.YES_NO,(mb, yes) =>
                    {
                        if (yes == CUI_MessageBox.MB_ActionType.YES)
                        {
                            // On YES the scene state goes back to TITLE and the downloader starts
                            // with all true and goIngame false. Every song's maps are queued, no
                            // play scene is loaded afterwards, and the completion box shows only
                            // on a true result.
                            CSingleton<CStartScene_Mgr>.Instance.SceneState = EStartSceneState.TITLE;
                            downloader.StartDownload(true, false, (result) =>
                                  {
                                      if (result)
                                      {
                                          CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_download_complete"));
                                      }
                                  });
                        }
                        mb.Dismiss();
                    });
            }
        };
        clear_all.onPressedEvent += () =>
        {
            if (CSingleton<CStartScene_Mgr>.Instance.setUpEnd)
            {
                CUILayer.MessageBox(CMultiLangMgr.getString("_mess_clear_alldata"), CUI_MessageBox.MB_Type.YES_NO, (mb, yes) =>
                    {
                        if (yes == CUI_MessageBox.MB_ActionType.YES)
                        {
                            // The asset-bundle cache is cleared only on YES, before the completion
                            // box is shown.
                            CGlobalMgr.AssetBundleManagerUI.ClearCache();
                            CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_clear_complete"));
                        }
                        mb.Dismiss();
                    });
            }


        };


        toogleGPGAutoLog.setToogle(ps.AutoLoginGPG, false);
        toogleGPGAutoLog.onToogleEvent += (bool toogle) =>
         {
             CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG = toogle;
             // The handler stores the new value, then applies it again with true as the second
             // argument; the initial setup passes false.
             toogleGPGAutoLog.setToogle(toogle, true);

         };


        backBtn.onPressedEvent += () =>
        {
            // Toggle and language handlers only assign saveData fields. Back is where this panel
            // calls Save for them; calibration saves on its own.
            CGlobalMgr.SaveMgr.Save();
        };



        // Each language button sets its language, greys and disables itself, makes the other two
        // white and enabled, then broadcasts ResetLanguage.
        langBtnEng.onPressedEvent += () =>
            {
                CGlobalMgr.SaveMgr.saveData.Setting.Language = ELanguage.en;

                langBtnEng.sp.color = new Color(0.5f, 0.5f, 0.5f);
                langBtnJp.sp.color = new Color(1, 1, 1);
                langBtnZH.sp.color = new Color(1, 1, 1);

                langBtnJp.setEnable(true);
                langBtnZH.setEnable(true);
                langBtnEng.setEnable(false);

                resetLanguage();
            };
        langBtnZH.onPressedEvent += () =>
            {
                
                CGlobalMgr.SaveMgr.saveData.Setting.Language = ELanguage.zh_tw;

                langBtnZH.sp.color = new Color(0.5f, 0.5f, 0.5f);
                langBtnJp.sp.color = new Color(1, 1, 1);
                langBtnEng.sp.color = new Color(1, 1, 1);

                langBtnJp.setEnable(true);
                langBtnEng.setEnable(true);
                langBtnZH.setEnable(false);
                resetLanguage();
            };
        langBtnJp.onPressedEvent += () =>
            {
                
                CGlobalMgr.SaveMgr.saveData.Setting.Language = ELanguage.jp;
                
                
                langBtnJp.sp.color = new Color(0.5f, 0.5f, 0.5f);
                langBtnZH.sp.color = new Color(1, 1, 1);
                langBtnEng.sp.color = new Color(1, 1, 1);


                langBtnZH.setEnable(true);
                langBtnEng.setEnable(true);
                langBtnJp.setEnable(false);
                resetLanguage();
            };
        // The saved language gets the same grey, disabled look at startup; any other value leaves
        // all three buttons unchanged.
        if (CGlobalMgr.SaveMgr.saveData.Setting.Language == ELanguage.en)
        {
            langBtnEng.sp.color = new Color(0.5f, 0.5f, 0.5f);
            langBtnJp.sp.color = new Color(1, 1, 1);
            langBtnZH.sp.color = new Color(1, 1, 1);


            langBtnJp.setEnable(true);
            langBtnZH.setEnable(true);
            langBtnEng.setEnable(false);
        }
        else if (CGlobalMgr.SaveMgr.saveData.Setting.Language == ELanguage.zh_tw)
        {
            langBtnZH.sp.color = new Color(0.5f, 0.5f, 0.5f);
            langBtnJp.sp.color = new Color(1, 1, 1);
            langBtnEng.sp.color = new Color(1, 1, 1);

            langBtnJp.setEnable(true);
            langBtnEng.setEnable(true);
            langBtnZH.setEnable(false);
        }
        else if (CGlobalMgr.SaveMgr.saveData.Setting.Language == ELanguage.jp)
        {
            langBtnJp.sp.color = new Color(0.5f, 0.5f, 0.5f);
            langBtnZH.sp.color = new Color(1, 1, 1);
            langBtnEng.sp.color = new Color(1, 1, 1);


            langBtnZH.setEnable(true);
            langBtnEng.setEnable(true);
            langBtnJp.setEnable(false);
        }



    }

    void resetLanguage()
    {
        // BroadcastMessage calls ResetLanguage on every component of this GameObject and its
        // children. The empty ResetLanguage below gives it at least one receiver, which the
        // default RequireReceiver option would otherwise report as an error.
        BroadcastMessage("ResetLanguage");
    }
    void ResetLanguage()
    {
    }
}
