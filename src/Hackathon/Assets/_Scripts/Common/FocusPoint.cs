/*
 * Aims the camera at cameraFocus every LateUpdate, in edit mode as well. When nothing is assigned,
 * Start makes an empty object at the world origin to aim at.
 */
using UnityEngine;
/// <summary>
/// Focus point.
/// </summary>
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class FocusPoint : MonoBehaviour {
    public Transform cameraFocus;
	// Use this for initialization
	void Start () {
        if(cameraFocus == null)
        {
            GameObject aFocus = new GameObject();
            aFocus.transform.position = Vector3.zero;
            cameraFocus = aFocus.transform;
        }
        

	}
	
	void LateUpdate () {
        transform.LookAt(cameraFocus.position);
	}
}
