// Stand-in for Unity's renderers, assets and UI graphics: they draw nothing but keep what the scripts set.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity repeats
        /// them when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        public void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// EncodeToPNG gives no bytes here, and LoadImage below returns true for any non-null data
        /// without decoding it or resizing the texture; in Unity they encode and decode real image
        /// data.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public bool LoadImage(byte[] data) { return data != null; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    /// <summary>A blank placeholder picture with a name and a size.</summary>
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void WarmupAllShaders() { }
        static readonly System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        public static int PropertyToID(string name) { if (!ids.Contains(name)) ids.Add(name); return ids.IndexOf(name); }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        public Vector2 mainTextureScale = Vector2.one, mainTextureOffset;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only color, mainTexture, shader and name; Unity copies every property of the
        /// source material.
        /// </summary>
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; name = source.name; }
        readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();
        public void SetColor(string prop, Color c) { if (prop == "_Color") color = c; else colors[prop] = c; }
        public Color GetColor(string prop) { return colors.TryGetValue(prop, out Color c) ? c : color; }
        public void SetFloat(string prop, float v) { }
        /// <summary>
        /// Ignores the property name and always sets mainTexture; Unity sets only the named
        /// property.
        /// </summary>
        public void SetTexture(string prop, Texture t) { mainTexture = t; }
        public void SetColor(int id, Color c) { }
        public void SetFloat(int id, float v) { }
        public void SetVector(int id, Vector4 v) { }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
        public Material material
        {
            // Returns the shared material itself, so changes reach all renderers sharing it; Unity
            // gives each renderer its own copy.
            get { if (sharedMaterial == null) sharedMaterial = new Material((Shader)null); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = sprite == null ? Vector3.zero : sprite.bounds.size;
                return new Bounds(transform.position, Vector3.Scale(s, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer { public Rendering.ShadowCastingMode shadowCastingMode; public bool receiveShadows = true; }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Font : Object { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public FontStyle fontStyle;
        public Font font;
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class Scrollbar : Behaviour { public float value; }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
        public TextAnchor alignment;
        public FontStyle fontStyle;
    }
}
