/*
 * Forwards scroll start, scroll end and velocity reset to whichever of four page scrollers matches
 * the page now active in pageSelectionScript. The page is read again on each call, so if it
 * changes between StartScroll and EndScroll, the end reaches a different scroller than the start
 * did.
 */
using UnityEngine;

public class C4_ShopUI_ScrollWhenBlockerHolding : CSingleton<C4_ShopUI_ScrollWhenBlockerHolding> 
{
  public C4_ShopUI_PageSelection pageSelectionScript;

  public C4_ShopUI_PageScroller packageScroller;
  public C4_ShopUI_PageScroller itemScroller;
  public C4_ShopUI_PageScroller bitScroller;
  public C4_ShopUI_PageScroller musicScroller;

  public void StartScroll()
  {
    C4_ShopUI_PageSelection.Page page = this.pageSelectionScript.ActivePage;

    // A page value outside these four cases falls through the switch and nothing happens.
    switch(page)
    {
      case C4_ShopUI_PageSelection.Page.Package:
        this.packageScroller.StartDirectMouseControl();
        break;
      case C4_ShopUI_PageSelection.Page.Item:
        this.itemScroller.StartDirectMouseControl();

        break;
      case C4_ShopUI_PageSelection.Page.Music:
        this.musicScroller.StartDirectMouseControl();
        break;
      case C4_ShopUI_PageSelection.Page.Bit:
        this.bitScroller.StartDirectMouseControl();
        break;
    }
  }

  public void EndScroll()
  {
    // The release speed comes from the chosen scroller's own position history, so it reflects a
    // drag only if StartScroll went to that same scroller.
    C4_ShopUI_PageSelection.Page page = this.pageSelectionScript.ActivePage;

    switch(page)
    {
      case C4_ShopUI_PageSelection.Page.Package:
        this.packageScroller.EndDirectMouseControl();
        break;
      case C4_ShopUI_PageSelection.Page.Item:
        this.itemScroller.EndDirectMouseControl();

        break;
      case C4_ShopUI_PageSelection.Page.Music:
        this.musicScroller.EndDirectMouseControl();
        break;
      case C4_ShopUI_PageSelection.Page.Bit:
        this.bitScroller.EndDirectMouseControl();
        break;
    }
  }

  public void ResetVelocityY()
  {
    // Clears only the active page's scroller; the other three keep coasting if they were moving.
    C4_ShopUI_PageSelection.Page page = this.pageSelectionScript.ActivePage;

    switch(page)
    {
      case C4_ShopUI_PageSelection.Page.Package:
        this.packageScroller.ResetVelocityY();
        break;
      case C4_ShopUI_PageSelection.Page.Item:
        this.itemScroller.ResetVelocityY();

        break;
      case C4_ShopUI_PageSelection.Page.Music:
        this.musicScroller.ResetVelocityY();
        break;
      case C4_ShopUI_PageSelection.Page.Bit:
        this.bitScroller.ResetVelocityY();
        break;
    }
  }
}
