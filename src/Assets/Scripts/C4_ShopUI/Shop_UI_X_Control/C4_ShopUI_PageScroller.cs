/*
 * Drags a target transform vertically with the mouse and lets it coast after release with damping,
 * clamped between two limits. Press and release come from OnMouseDown and OnMouseUp, or from
 * another script calling StartDirectMouseControl and EndDirectMouseControl. While pressed, Update
 * places the target at its press-time local position plus the mouse's vertical world travel; after
 * release it integrates velocityY. Each frame the target's world y goes into a short history, from
 * which per-frame velocities are derived and averaged to give the release speed.
 */
using UnityEngine;

public class C4_ShopUI_PageScroller : MonoBehaviour 
{
  public Transform target;

  //----------------------------------------------------------
  //dragging-------------------------------------------------
  //----------------------------------------------------------

  [Range(0f, 20f)]
  public float damping = 2.5f;

  /// <summary>
  /// Cap on the magnitude of the fling speed taken at release, in world units per second.
  /// </summary>
  [Range(0f, 20000f)]
  public float maxReleaseVelocity = 8000f;

	//current is pressed by mouse/touch down
	bool isPressing;

  //_target.position - pressTriangle
  Vector2 startPressPosition;

  //set original pos when scrolling, restore those when ending scrolling 
  Vector3 targetOriginalLocalPosition;
  /// <summary>
  /// Mouse's vertical world travel since the press; zeroed when a boundary stops scrolling.
  /// </summary>
  float moveDistance = 0;

  /// <summary>
  /// Target world y for recent frames, index 0 newest; both history arrays are sized from
  /// velocityBufferSize once, in Awake.
  /// </summary>
  float[] lastPositionYList;

  //velocity Buffer
  [Range(2, 4)]
  public int velocityBufferSize = 3;
  /// <summary>
  /// Per-frame velocities derived from neighbouring entries of lastPositionYList, with the same
  /// newest-first order.
  /// </summary>
  float[] lastVelocityYList;


  //-------> velocity and position
  float velocityY = 0;

  //when release
  public void ResetVelocityY()
  {
    // Stops any coasting; on the next frame Update returns early unless the mouse is held.
    this.velocityY = 0;
  }


  //-------> boundary
  public float upperLimit;
  public float lowerLimit;


  //----------------------------------------------------------
  //public function---------------------------------------
  //----------------------------------------------------------

  public void StartDirectMouseControl()
  {
    isPressing = true;

    // The mouse is converted to world space so drag offsets use the target's units; only x and y
    // are kept in the Vector2.
    this.startPressPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

    this.targetOriginalLocalPosition = target.transform.localPosition;

    // Filling the whole history with the current y makes the first derived velocities zero instead
    // of a jump from stale values.
    for (int i = 0; i < this.lastPositionYList.Length; i++)
    {
      this.lastPositionYList[i] = target.transform.position.y;
    }
  }

  public void EndDirectMouseControl()
  {
    isPressing = false;

    // Release speed is the mean of recent frame velocities, clamped to the cap with its sign kept;
    // for example an average of -9500 with a cap of 8000 becomes -8000.
    this.velocityY = getAveragelastVelocityY();
    if (Mathf.Abs(this.velocityY) > this.maxReleaseVelocity)
    {
      this.velocityY = this.maxReleaseVelocity * Mathf.Sign(this.velocityY);
    }
  }

  //----------------------------------------------------------
  //Unity Native Function---------------------------------------
  //----------------------------------------------------------

  void Awake()
  {
    this.lastPositionYList = new float[this.velocityBufferSize];
    this.lastVelocityYList = new float[this.velocityBufferSize];
  }

  //..................Mouse Control.................
	void OnMouseDown()
	{
    this.StartDirectMouseControl();
	}
	
	void OnMouseUp()
	{
    this.EndDirectMouseControl();
	}

  void Update()
  {
    //don't update if not moving
    if (Mathf.Abs(velocityY) < 0.005f && !this.isPressing)
    {
      // The target is nearly still and not held, so this frame does no movement, no clamping and
      // no history update.
      return;
    }

    //-------------> direct control -----------> integrate velocity

    //Direct Control + Release
    if (isPressing)
    {
      //update pos 從目前位置跟手指壓下的位置的差，去計算出pos應該跟隨手指偏移的結果
      Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
      // The difference in mouse y becomes an offset from the press-time local position, so the
      // target follows the pointer one to one instead of adding up per-frame steps.
      this.moveDistance = pos.y - this.startPressPosition.y;
      Vector3 newPos = this.targetOriginalLocalPosition + new Vector3(0f, this.moveDistance, 0f);
      target.transform.localPosition = newPos;

    }
    //Release Control
    else
    {
      //update position using velocity
      this.target.Translate(new Vector3(0f, this.velocityY * Time.deltaTime, 0f));

      //if velocity equals zero, early return
      if (this.velocityY == 0)
      {
        return;
      }

      //update velocity using friction
      float originalVelocitySign = Mathf.Sign(velocityY);
      // Friction removes damping times |v| times dt each frame, a decay in proportion to speed;
      // with damping 2.5 and dt 0.02, a speed of 1000 drops to 950.
      this.velocityY -= originalVelocitySign * Time.deltaTime * Mathf.Abs(velocityY) * this.damping;
      float currectVelocitySign = Mathf.Sign(velocityY);

      //if velocity reversed to opposite direction, set it to zero 
      if (currectVelocitySign != originalVelocitySign)
      {
        // When dt times damping exceeds 1 the subtraction overshoots past zero, so a sign flip is
        // treated as a full stop.
        this.velocityY = 0f;
      }
    }

    //-------------> boundary control -----------> error correcting need to be after integration
    //boundary control
    if (target.transform.position.y < this.upperLimit)
    {
      // upperLimit works as the minimum world y and lowerLimit as the maximum; with limits 0 and
      // 958, a target at y -12 snaps to 0.
      target.transform.position = new Vector3(target.transform.position.x, upperLimit, target.transform.position.z);
      // Re-anchors the drag to the current mouse and clamped position, so dragging on past the
      // edge does not build a hidden offset.
      this.resetScrollingToStopped();
    }
    if (target.transform.position.y > this.lowerLimit)
    {
      target.transform.position = new Vector3(target.transform.position.x, lowerLimit, target.transform.position.z);
      this.resetScrollingToStopped();
    }
    //update data
    this.updateLastPositionYList();
    // Runs after the position update so that entries [0] and [1] hold this frame and the previous
    // one.
    this.updateLastVecocityYList();
  }

  //---------------------------------------------------------------
  //---------------------------------------------------------------

  //lastPosition[0] - [length-1] => current -> old
  void resetScrollingToStopped()
  {
    this.startPressPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    this.targetOriginalLocalPosition = target.transform.localPosition;
    this.velocityY = 0;
    this.moveDistance = 0;
  }

  //---------------getter----------------
  float getAverageLastPositionY()
  {
    float averageLastPositionY = 0;
    // Starts at 1, skipping the newest entry; with size 3 this is the mean of the two previous
    // frames.
    for(int i = 1; i < this.lastPositionYList.Length; i++)
    {
      averageLastPositionY += this.lastPositionYList[i];
    }

    averageLastPositionY /= (((float)(this.lastPositionYList.Length)) - 1f);

    return averageLastPositionY;
  }

  float getAveragelastVelocityY()
  {
    float averageValue = 0;
    for (int i = 1; i < this.lastVelocityYList.Length; i++)
    {
      averageValue += this.lastVelocityYList[i];
    }

    // Divides by the position array's length minus one, which equals the velocity array's, since
    // both come from velocityBufferSize.
    averageValue /= (((float)(this.lastPositionYList.Length)) - 1f);

    return averageValue;
  }

  //---------------setter---------------- 
  void updateLastPositionYList()
  {
    for (int i = 0; i < this.lastPositionYList.Length - 1; i++)
    {
      // Shifts entries one slot older, walking from the oldest end so nothing is overwritten
      // before it is copied; [a,b,c] becomes [a,a,b], then slot 0 takes the new y.
      this.lastPositionYList[this.lastPositionYList.Length - 1 - i] = this.lastPositionYList[this.lastPositionYList.Length - 1 - i -1];
    }
    this.lastPositionYList[0] = this.target.transform.position.y;
  }

  void updateLastVecocityYList()
  {
    for (int i = 0; i < this.lastVelocityYList.Length - 1; i++)
    {
      this.lastVelocityYList[this.lastVelocityYList.Length - 1 - i] = this.lastVelocityYList[this.lastVelocityYList.Length - 1 - i - 1];
    }
    // Newest velocity is the change between the two newest positions divided by this frame's
    // deltaTime, so updateLastPositionYList must run first.
    this.lastVelocityYList[0] = (this.lastPositionYList[0] - this.lastPositionYList[1]) / Time.deltaTime;
  }
}
