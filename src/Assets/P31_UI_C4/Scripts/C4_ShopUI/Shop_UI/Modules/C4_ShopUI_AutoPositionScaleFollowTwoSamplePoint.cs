using UnityEngine;

/// <summary>
///  UI follow two obj, do one transformation to one obj => follow
///  the UI_LeftRightTriangle_Follow_HoldValue script will follow the anchored position of two transform
///  script is attached in the GameObject which play cover
/// </summary>
public class C4_ShopUI_AutoPositionScaleFollowTwoSamplePoint : MonoBehaviour 
{
  public float differenceThresold = 0.05f;

  public Transform leftTriangle;
  public Transform rightTriangle;

  Vector3 originalDistance;
  Vector3 originalScale;

  Transform selfTransform;
	void Start()
  {
    // The two triangles' offset at start is the reference span; later scale is the start scale
    // times the current span over this one.
    this.originalDistance = this.leftTriangle.position - this.rightTriangle.position;
    this.originalScale = this.transform.localScale;
    this.selfTransform = this.transform;
	}

  bool shouldUpdate = false;

	void Update()
  {
    // OnBecameVisible only fires for objects with a Renderer, so this never updates without one.
    if (this.shouldUpdate)
    {
      this.updatePositionAndScale();
    }
  }

  void updatePositionAndScale()
  {
    //do position
    selfTransform.position = (this.leftTriangle.position + this.rightTriangle.position) * 0.5f;

    //do Scale
    Vector3 newDistance = (this.leftTriangle.position - this.rightTriangle.position);

    Vector3 newScaleFactor;
    // Per-axis ratio, e.g. a start gap of 2 that grows to 3 gives 1.5 times the start scale. Axes
    // whose start gap is within the threshold keep a factor of 1 instead of dividing by a
    // near-zero gap.
    if (Mathf.Abs(this.originalDistance.x) > this.differenceThresold)
    {
      newScaleFactor.x = newDistance.x / this.originalDistance.x;
    }
    else
    {
      newScaleFactor.x = 1f;
    }

    if (Mathf.Abs(this.originalDistance.y) > this.differenceThresold)
    {
      newScaleFactor.y = newDistance.y / this.originalDistance.y;
    }
    else
    {
      newScaleFactor.y = 1f;
    }

    if (Mathf.Abs(this.originalDistance.z) > this.differenceThresold)
    {
      newScaleFactor.z = newDistance.z / this.originalDistance.z;
    }
    else
    {
      newScaleFactor.z = 1f;
    }

    Vector3 scale = Vector3.Scale(this.originalScale, newScaleFactor);

    this.selfTransform.localScale = scale;
  }

  void OnBecameVisible()
  {
    this.shouldUpdate = true;
  }

  void OnBecameInvisible()
  {
    this.shouldUpdate = false;
  }
}
