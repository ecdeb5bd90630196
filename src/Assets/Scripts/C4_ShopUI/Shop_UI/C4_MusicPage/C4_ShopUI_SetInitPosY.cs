/*
 * On Start, moves this object's local y to startLocalPosY and keeps its local x and z.
 */
using UnityEngine;

public class C4_ShopUI_SetInitPosY : MonoBehaviour 
{
  public float startLocalPosY = 70f;

	void Start()
  {
    Vector3 pos = this.transform.localPosition;
    pos.y = this.startLocalPosY;
    this.transform.localPosition = pos;
	}

}
