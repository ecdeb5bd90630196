/*
 * Supplies the bit page list's length as the row count, and a row height that can be set per
 * instance (189 by default), for the scroller limits.
 */
using UnityEngine;

public class C4_ShopUI_UpdateScrollerLimit_Bit : C4_ShopUI_UpdateScrollerLimit 
{
  public C4_ShopUI_BitPageManager bitPagemanager;

  public int overrideRowHeight = 189;
                                          
  protected override int updateRowCountToUse()
  {
    return this.bitPagemanager.concreteBuyableScriptableObjectList.Length;
  }

  protected override int getRowHeight()
  {
    return this.overrideRowHeight;
  }
}
