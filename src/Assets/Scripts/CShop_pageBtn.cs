/*
 * Wires the shop's page buttons. Store toggles the page panel. Normal opens the regular free-play
 * page. Special shows a locked message. Extra opens the extra page only at rank 20 or above and
 * resets the song and level counters first. Normal and extra do nothing while the shop manager's
 * m_actionBlock is set.
 */
using UnityEngine;

public class CShop_pageBtn : MonoBehaviour {
    public CUI_PageBtn pageBtn;

    public CUI_Button store;


    public CUI_Button normal;
    public CUI_Button extra;
    public CUI_Button special;
    
    // Use this for initialization
    void Start()
    {
        store.onPressedEvent += () =>
            {
                pageBtn.visible = !pageBtn.visible;
            };

        normal.onPressedEvent += () =>
            {
                if (!CSingleton<CShopSceneMgr>.Instance.m_actionBlock)
                {
                    CGlobalMgr.FreePlay.load(CSingleton<CShopSceneMgr>.InstanceGameObject, EFreePlayPage.REGULAR);
                }
            };


        special.onPressedEvent += () =>
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_lock_event"));
            };



        extra.onPressedEvent += () =>
            {
                if (!CSingleton<CShopSceneMgr>.Instance.m_actionBlock)
                {
                    // A player below rank 20 gets the locked message instead of the page.
                    if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank >= 20)
                    {
                        CGlobalMgr.FreePlay.get().songCounter = 0;
                        CGlobalMgr.FreePlay.get().levelCounter = 0;
                        CGlobalMgr.FreePlay.load(CSingleton<CShopSceneMgr>.InstanceGameObject, EFreePlayPage.EXTRA);
                    }
                    else
                    {
                        CUILayer.MessageBoxOK(  CMultiLangMgr.getString("_mess_lock_extra"));
                    }
                }

            };



    }


    /// <summary>
    /// Hides the page panel through setVisible(false).
    /// </summary>
    void UIMinimun()
    {
        pageBtn.setVisible(false);
    }



}
