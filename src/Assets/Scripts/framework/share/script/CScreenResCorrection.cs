/*
 * Keeps a camera's viewport at the defaultWidth:defaultHeight aspect ratio and covers the unused
 * screen area with black bars. Start builds a 1x1 black texture and sizes the viewport. Update
 * re-runs the sizing from time to time, and OnGUI draws the two bar rectangles that setSize
 * computes along with the camera's pixelRect.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CScreenResCorrection : MonoBehaviour
{
	public bool m_drawBlackStrip = true;
	public Camera m_camera;
	public float defaultWidth = 720f;
	public float defaultHeight = 1280f;

	int width;
	int height;
	/// <summary>
	/// 0 means the screen matches the target ratio and gets no bars, 1 means it is wider with bars
	/// at left and right, and 2 means it is taller with bars at top and bottom.
	/// </summary>
	int screenCase;
	Rect firstStrip;
	Rect secondStrip;
	Texture2D texture;

	void Reset ()
	{
		m_camera = GetComponent<Camera> ();
	}

	void Start ()
	{
		texture = new Texture2D (1, 1);
		texture.SetPixel (0, 0, Color.black);
		texture.Apply ();
		setSize ();
	}

	void OnDestroy ()
	{
		DestroyImmediate (texture);
	}

	void Update ()
	{
		// Checks every tenth frame, and setSize returns early unless the screen size changed.
		if (Time.frameCount % 10 == 0) {
			setSize ();
		}
	}

	void OnGUI ()
	{
		if (!m_drawBlackStrip) {
			return;
		}

		if (screenCase == 1 || screenCase == 2) {
			DrawQuad (firstStrip);
			DrawQuad (secondStrip);
		}
	}

	private void DrawQuad (Rect position)
	{
		// Sets the shared box background so the box draws as solid black.
		GUI.skin.box.normal.background = texture;
		GUI.Box (position, GUIContent.none);
	}

	private void setSize ()
	{
		if (width == Screen.width && height == Screen.height) {
			return;
		}

		width = Screen.width;
		height = Screen.height;

		// Example: a 1920x1080 screen against 720x1280 gives case 1, with scale 1080/1280 =
		// 0.84375, viewport width 607.5 and x = 960 - 303.75 = 656.25.
		if (((float)Screen.width / (float)Screen.height) > (defaultWidth / defaultHeight)) {
			screenCase = 1;
			m_camera.pixelRect
			= new Rect ((Screen.width / 2) - ((Screen.height / defaultHeight) * (defaultWidth / 2))
			                , 0
			                , ((Screen.height / defaultHeight) * (defaultWidth))
			                , Screen.height);

			firstStrip = new Rect (0, 0, (Screen.width / 2) - ((Screen.height / defaultHeight) * (defaultWidth / 2)), Screen.height);
			secondStrip = new Rect ((Screen.width / 2) + ((Screen.height / defaultHeight) * (defaultWidth / 2)), 0, Screen.width, Screen.height);
		} else if (((float)Screen.width / (float)Screen.height) < (defaultWidth / defaultHeight)) {
			screenCase = 2;
			m_camera.pixelRect
			= new Rect (0
			                , (Screen.height / 2) - ((Screen.width / defaultWidth) * (defaultHeight / 2))
			                , Screen.width
			                , (Screen.width / defaultWidth) * defaultHeight);

			firstStrip = new Rect (0, 0, Screen.width, (Screen.height / 2) - ((Screen.width / defaultWidth) * (defaultHeight / 2)));
			secondStrip = new Rect (0, (Screen.height / 2) + ((Screen.width / defaultWidth) * (defaultHeight / 2)), Screen.width, Screen.height);
		} else {
			screenCase = 0;
			m_camera.pixelRect
			= new Rect (0
			                , 0
			                , Screen.width
			                , Screen.height);
		}
	}
}
