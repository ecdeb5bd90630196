/*
 * Sets the attached camera's orthographic size to half the configured screen height once, then
 * removes this component.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CPixelPerfectCamera : MonoBehaviour
{
	public float m_screenWidth = 720f;
	public float m_screenHeight = 1280f;

	void Start ()
	{
		// With the default height of 1280, the orthographic size becomes 640.
		GetComponent<Camera> ().orthographicSize = m_screenHeight / 2f;
		Destroy (this);
	}

	void Update ()
	{
	}
}
