/*
 * Each frame, recomputes a scroller's limits from the row count and row height supplied by
 * subclasses.
 */
using UnityEngine;

public abstract class C4_ShopUI_UpdateScrollerLimit : MonoBehaviour
{
  public C4_ShopUI_PageScroller scrollerScript;

  int rowCount = 0;

  protected abstract int updateRowCountToUse();

	void Update()
  {
    this.updateScrollerLimit(this.updateRowCountToUse(), this.getRowHeight());
  }

  protected virtual int getRowHeight()
  {
    return C4_ShopUI_Utility.DEFAULT_ROWHEIGHT;
  }

  //重置scrolling 不能超出顶部/底部
  private void updateScrollerLimit(int rowCount, int overrideRowHeight = C4_ShopUI_Utility.DEFAULT_ROWHEIGHT)
  {
    //boundary control
    //目前發現了明明是同一个scene 但是返回第二次的时候才会开始出现这个问题，
    //first time 进入的时候不会出现问题不会超出lower bound
    this.scrollerScript.upperLimit = 0;
    // The maximum y is the negated world height; for example 5 rows of 316 give -(622 - 1580) =
    // 958.
    this.scrollerScript.lowerLimit = -C4_ShopUI_Utility.GetWorldHeight(rowCount, overrideRowHeight);

    if (rowCount == 1)
    {
      // A single row uses two default rows instead, giving -(622 - 632) = 10.
      this.scrollerScript.lowerLimit = -C4_ShopUI_Utility.GetWorldHeight(2, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT);
    }
  }
}
