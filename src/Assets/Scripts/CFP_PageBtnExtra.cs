/*
 * Page menu for the extra page only: Start destroys this component and its GameObject on any other
 * page. Here the extra button toggles the page panel instead of loading a page. Special shows the
 * event lock message, normal clears the counters and reloads free play on the regular page, and
 * store sets m_actionBlock and opens the shop. All of these except the toggle are skipped while
 * m_actionBlock is set.
 */
using System;
using UnityEngine;

public class CFP_PageBtnExtra : MonoBehaviour
{
	public CUI_PageBtn pageBtn;

	public CUI_Button normal;

	public CUI_Button extra;

	public CUI_Button special;

	public CUI_Button store;

    public AudioClip clickSound;

    public AudioClip blockSound;

    private void Start()
	{
		if (CGlobalMgr.FreePlay.get().pageType != EFreePlayPage.EXTRA)
		{
			UnityEngine.Object.Destroy(this);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			pageBtn.setVisible(false);
		}
    }

	private void FreePlayLoadEnded()
	{
		special.onPressedEvent += delegate()
		{
			if (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
			{
			    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_lock_event"));
			    CSFX_Mgr.Play(blockSound, 1f);
			}
		};
		extra.onPressedEvent += delegate()
		{
			pageBtn.visible = !pageBtn.visible;
            CSFX_Mgr.Play(clickSound, 1f);
		};
		normal.onPressedEvent += delegate()
		{
			if (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
			{
				CGlobalMgr.FreePlay.get().songCounter = 0;
				CGlobalMgr.FreePlay.get().levelCounter = 0;
				CGlobalMgr.FreePlay.load(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, EFreePlayPage.REGULAR, null, false, null);
                CSFX_Mgr.Play(clickSound, 1f);
            }
		};
        store.onPressedEvent += delegate ()
        {
            if (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
            {
                CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock = true;
                CGlobalMgr.Shop.loadAndOpenPackage(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, null, null, string.Empty);
                CSFX_Mgr.Play(clickSound, 1f);
            }
        };
	}

	private void FreePlayUIClear(UnityEngine.Object obj)
	{
		if (obj != this)
		{
			pageBtn.setVisible(false);
		}
	}
}
