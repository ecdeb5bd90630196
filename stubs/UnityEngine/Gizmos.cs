// Stand-in for Unity's editor gizmos: the game draws them only in the editor; here they draw nothing.
namespace UnityEngine
{
    /// <summary>
    /// Draws nothing, unlike Unity's editor.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
