/*
 * Builds the free-play page menu. Start hides the page panel and greys out the button for the page
 * currently shown. FreePlayLoadEnded then wires the button handlers: regular and extra clear the
 * song and level counters and reload free play on that page, with extra gated on player rank;
 * event only shows a lock message; store opens the shop. Every handler except the menu toggle does
 * nothing while the scene manager's m_actionBlock is set, and the store handler sets that flag
 * itself. FreePlayUIClear hides the panel when the clear comes from another object.
 */
using System;
using UnityEngine;

public class CFP_PageBtn : MonoBehaviour
{
    public CUI_PageBtn pageBtn;

    public CUI_Button menuBtn;

    public CUI_Button normal;

    public CUI_Button extra;

    public CUI_Button special;

    public CUI_Button store;

    public AudioClip clickSound;

    public AudioClip BlockSound;

    private void Start()
	{
		pageBtn.setVisible(false);
        // pageType holds one value, so at most one of these three checks matches and only that
        // button is dimmed to half grey.
        if (CGlobalMgr.FreePlay.get().pageType == EFreePlayPage.EVENT)
        { 
            special.sp.color = new Color(0.5f,0.5f,0.5f,1f);
        }
        if (CGlobalMgr.FreePlay.get().pageType == EFreePlayPage.REGULAR)
        {
            normal.sp.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        if (CGlobalMgr.FreePlay.get().pageType == EFreePlayPage.EXTRA)
        {
            extra.sp.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
	}

	private void FreePlayLoadEnded()
	{
		special.onPressedEvent += delegate()
		{
			// Pressing the button of the page already shown does nothing, as does any press while
			// m_actionBlock is set.
			if (CGlobalMgr.FreePlay.get().pageType != EFreePlayPage.EVENT && !CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
			{
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_lock_event")); 
                CSFX_Mgr.Play(BlockSound, 1f);
			}
		};
		extra.onPressedEvent += delegate()
		{
			if (CGlobalMgr.FreePlay.get().pageType != EFreePlayPage.EXTRA && !CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
			{
                // For example, rank 19 shows the lock message with the block sound, while rank 20
                // or higher loads the extra page.
                if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank >= 20)
                {
                    // Both counters are zeroed before the load call, so the newly loaded page sees
                    // them cleared.
                    CGlobalMgr.FreePlay.get().songCounter = 0;
                    CGlobalMgr.FreePlay.get().levelCounter = 0;
                    CGlobalMgr.FreePlay.load(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, EFreePlayPage.EXTRA, null, false, null);
                    CSFX_Mgr.Play(clickSound, 1f);
                }
                else
                {
                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_lock_extra"));
                    CSFX_Mgr.Play(BlockSound, 1f);
                }
            }
		};
		normal.onPressedEvent += delegate()
		{
			if (CGlobalMgr.FreePlay.get().pageType != EFreePlayPage.REGULAR && !CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
			{
				CGlobalMgr.FreePlay.get().songCounter = 0;
				CGlobalMgr.FreePlay.get().levelCounter = 0;
				CGlobalMgr.FreePlay.load(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, EFreePlayPage.REGULAR, null, false, null);
                CSFX_Mgr.Play(clickSound, 1f);
			}
		};
		menuBtn.onPressedEvent += delegate()
		{
			// The menu toggle ignores m_actionBlock, so the panel can open and close even while
			// other actions are blocked.
			pageBtn.visible = !pageBtn.visible;
            CSFX_Mgr.Play(clickSound, 1f);
		};
        store.onPressedEvent += delegate()
        {
            if (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
            {
                // The flag is set before the shop opens and is not cleared anywhere in this class,
                // so all later page and store presses are ignored until something else clears it.
                CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock = true;
                CGlobalMgr.Shop.loadAndOpenPackage(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, null, null, string.Empty);
                CSFX_Mgr.Play(clickSound, 1f);
            }
        };
	}

	private void FreePlayUIClear(UnityEngine.Object obj)
	{
		// A clear sent by this component itself leaves the panel as it is.
		if (obj != this)
		{
			pageBtn.setVisible(false);
		}
	}
}
