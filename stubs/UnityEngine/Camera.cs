// Stand-in for UnityEngine.Camera: an orthographic camera on a 1920x1080 screen, converting points.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float depth;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                // Falls back to any camera when none is tagged MainCamera, where Unity returns
                // null.
                return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera")
                    ?? Object.FindObjectsOfType<Camera>().FirstOrDefault();
            }
        }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        Rect? mPixelRect;
        public Rect pixelRect { get { return mPixelRect ?? new Rect(0, 0, Screen.width, Screen.height); } set { mPixelRect = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        /// <summary>
        /// Both conversions treat the camera as orthographic and unrotated whatever orthographic
        /// and the rotation hold, and they ignore pixelRect; Unity uses the camera's full
        /// projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize; orthographic = other.orthographic; depth = other.depth;
            backgroundColor = other.backgroundColor; clearFlags = other.clearFlags; cullingMask = other.cullingMask;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        // The screen point of a world position, through the main camera (or the centred default one).
        internal static Vector3 ScreenPointOf(Vector3 world)
        {
            Camera cam = main;
            if (cam != null) return cam.WorldToScreenPoint(world);
            return new Vector3(world.x * Screen.height / 10f + Screen.width / 2f, world.y * Screen.height / 10f + Screen.height / 2f, 0);
        }
    }
}
