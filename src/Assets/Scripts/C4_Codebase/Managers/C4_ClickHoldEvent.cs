using UnityEngine;

/// <summary>
/// Click Hold Event
/// time tres = maxAllowedTimeForClick
/// if mouse held within time tres  invoke onClickEvent
///                         exceed  invoke under onHoldEvent
/// </summary>
public abstract class C4_ClickHoldEvent : MonoBehaviour
{
  public event System.Action onClickEvent;
  public event System.Action onHoldEvent;

  //current is pressed during mouse down until mouse up
  private bool isPressing = false;

  //current is recognized as hold, set by Update, reset to false only after mouse up
  private bool isHolding = false;

  //start press is recorded when mouse down is called
  private float startPressTime;

  // 解決punch scale 時誤判穿透click 問題
  private bool stillInsideCoillder;

  private Vector3 startPressPosition;

  /// <summary>
  /// define if a process is recognized as a mouse click or a mouse hold
  /// of time exceed this threshold => regarded as mouse hold
  /// </summary>
  public float maxAllowedTimeForClick = 0.2f;

  private float totalHoldTime = -1;

  protected abstract void onClick();

  protected abstract void onHolding();

  //Lifecycle called when the recognized gesture transitioned from onClickGesture to onHoldingGesture
  protected virtual void onHoldStart()
  {
  }

  //Lifecycle called when the recognized gesture transitioned from onHoldingGesture to onClickGestureEnd
  protected virtual void onHoldEnd()
  {

  }

  protected virtual void onUnityMouseDown()
  {
  }

  protected virtual void onUnityMouseUp()
  {
  }

  private void OnMouseDown()
  {
    startPressTime = Time.time;

    this.isPressing = true;

    stillInsideCoillder = true;

    startPressPosition = Input.mousePosition;

    this.onUnityMouseDown();
  }

  private void OnMouseUp()
  {
    Vector3 movedDistance = Input.mousePosition - startPressPosition;
    bool releasePositionWithinClickThreashold = movedDistance.sqrMagnitude < 100f;

    this.isPressing = false;

    //Lifecycle, MouseUp from Holding mode
    if (this.isHolding)
    {
      this.isHolding = false;
      this.onHoldEnd();
    }

    //分類上先判斷click就不會被 Holding 這個mode block掉
    if (this.totalHoldTime <= this.maxAllowedTimeForClick && stillInsideCoillder && releasePositionWithinClickThreashold)
    {
      //Lifecycle, MouseUp before released 
      this.onClick();
      if (this.onClickEvent != null)
      {
        this.onClickEvent();
      }
    }

    this.onUnityMouseUp();
  }

  private void OnMouseExit()
  {
    stillInsideCoillder = false;
  }

  private void Update()
  {
    this.totalHoldTime = Time.time - startPressTime;

    if (!this.isPressing)
    {
      return;
    }

    if (this.totalHoldTime > this.maxAllowedTimeForClick)
    {
      //Life Cycle（Hold Start），first time of holding recognized => transition from click to hold
      if (!this.isHolding)
      {
        this.onHoldStart();
        this.isHolding = true;
      }

      this.onHolding();
      if (this.onHoldEvent != null)
      {
        this.onHoldEvent();
      }
    }
  }


}
