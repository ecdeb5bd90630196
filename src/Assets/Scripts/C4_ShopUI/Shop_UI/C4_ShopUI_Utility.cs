using UnityEngine;

/*
 * -290 ~ y ~ 0: set in editor, column name
 * 0: anchor static, related to screen and packagination
 * 0 ~ -1080: y = row_start - row*316, dynamic
 * 
 */

public class C4_ShopUI_Utility 
{
  //---------------constant---------------------
  //the vertical distance between two package row
  public const int DEFAULT_ROWHEIGHT = 316;


  //-------function---------------------
  //从（0， 622） 往下数的高度
  public static int GetWorldHeight(int rowIndex, int overrideRowHeight = DEFAULT_ROWHEIGHT)
  {
    return 622 - rowIndex * overrideRowHeight;
  }

  public static bool isInsideScreen(Vector3 position)
  {
    //1. x range
    if (position.x < -1910f || position.x > 1910f)
    {
      return false;
    }

    //2. y range
    if (position.y < -300f || position.y > 1080f)
    {
      return false;
    }

    return true;
  }
}
