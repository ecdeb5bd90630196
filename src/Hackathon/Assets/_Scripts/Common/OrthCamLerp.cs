using UnityEngine;

/// <summary>
/// Ortho cam lerp
/// This script lerps between two cameras while continously focusing on a target - with the intent for it to be
/// aimed at the planet object 
/// for it to be effective: the camera should 'face' the sun 
/// OrthCamLerp can also change the zoom depth of the camera, to act as a zoom lens 
/// 
/// </summary>
[RequireComponent(typeof(Camera))]
public class OrthCamLerp : MonoBehaviour
{
    /// <summary>
    /// The starting camera.
    /// </summary>
    public Camera startCam;

    /// <summary>
    /// The ending camera.
    /// </summary>
    public Camera endCam;

    /// <summary>
    /// The time to lerp between the two cameras
    /// </summary>
    public float timeNeeded = 2f;

    /// <summary>
    /// animation curve - provide an intutively interface for the animation arist to manipulate the timing of the
    /// camera flight as they see fit 
    /// </summary>
    public AnimationCurve curve;

    private Camera thisCam;
    private float timePassed;

    public float linearLerpValue
    {
        get
        {
            return timePassed / timeNeeded;
        }
    }

    public float CurveEvaluateValue
    {
        get
        {
            return timeCurve(linearLerpValue);
        }
    }

    void Start()
    {
        thisCam = GetComponent<Camera>();
        resetToStartCam();
    }

    void LateUpdate()
    {
        timePassed += Time.deltaTime;
        if (timePassed >= timeNeeded)
        {
            reset();
            return;
        }
       
        float x = CurveEvaluateValue;
        
        thisCam.transform.position = Vector3.Lerp(startCam.transform.position,
                                                endCam.transform.position,
                                                x);

        
        thisCam.transform.rotation = Quaternion.Lerp(startCam.transform.rotation,
                                                endCam.transform.rotation,
                                                linearLerpValue);

            
        thisCam.transform.localScale = Vector3.Lerp(startCam.transform.localScale,
                                                endCam.transform.localScale,
                                                linearLerpValue);

        thisCam.orthographicSize = Mathf.Lerp(startCam.orthographicSize,
                                        endCam.orthographicSize,
                                        x);
    }

    void resetToStartCam()
    {
        thisCam.CopyFrom(startCam);
        //Originally it doesn't copy transform so need to do it manually
        gameObject.transform.position = startCam.transform.position;
        gameObject.transform.rotation = startCam.transform.rotation;
    }

    float timeCurve(float t)
    {
        return curve.Evaluate(t);
    }

    void reset()
    {
        timePassed = 0f;
        resetToStartCam();
    }

}
