/*
 * Publishes the Camera on this object through a static property in Awake, then removes only this
 * component.
 */
using UnityEngine;

public class CMP_Camera : MonoBehaviour
{
    private static Camera _camera = null;

    public static Camera g_camera
    {
        get { return _camera; }
        // Assignments are ignored; only Awake sets the camera.
        set { }
    }
    void Awake()
    { 
        _camera = GetComponent<Camera>();
        Destroy(this);
    }
}
