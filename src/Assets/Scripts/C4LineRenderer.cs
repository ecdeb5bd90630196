/*
 * Builds a flat ribbon mesh along a polyline of 2D points, each with its own half-width, into the
 * MeshFilter on the same object. Init needs at least two points. It makes a new Mesh with the
 * material and sorting order, sizes the vertex, UV and index arrays from the point count, then
 * fills them. Each point gives two vertices offset along the bisector of the directions to its
 * neighbours, and each segment between points becomes two triangles. Because the arrays are sized
 * only in Init, Init must run again whenever pointDatas changes length.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class C4LineRenderer : MonoBehaviour {

    [System.Serializable]
    public struct PointData {
        public Vector2 localPos;
        public float width;
        
        /// <summary>
        /// Points are equal only when position and width match exactly, by float ==.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is PointData && (this == (PointData)obj);
        }
        public override int GetHashCode() {
            return this.localPos.GetHashCode() ^ this.width.GetHashCode();
        }
        public static bool operator == (PointData x, PointData y) {
            return x.localPos == y.localPos && x.width == y.width;
        }
        public static bool operator != (PointData x, PointData y) {
            return !(x == y);
        }
    }
    
    [SerializeField]
    public PointData[] pointDatas;
    private PointData[] previousFramePointDatas;

    private Mesh lineMesh;
    public Material mat;

    private Vector3[] vertices;
    private Vector2[] uvs;
    private int[] triangles;
	
	// Public Method

	public void Init () {
        // Fewer than two points give no segment, so the field is set to null and the MeshFilter
        // keeps whatever mesh it had.
        if (pointDatas.Length < 2) {
            lineMesh = null;
            return;
        }
        regenerateWholeMeshFromStarch();
        updateMeshData();
	}

    /// <summary>
    /// Compares element by element; arrays of different length are unequal, and the loop checks
    /// every element without stopping early.
    /// </summary>
    private bool isPointDataArrayValueEqual(ref PointData[] pointDatas, ref PointData[] previousFramePointDatas) {
        bool isEqual = true;
        if (pointDatas.Length != previousFramePointDatas.Length) {
            return false;
        }
        for (int i = 0; i < pointDatas.Length; i++) {
            isEqual = isEqual && (pointDatas[i] == previousFramePointDatas[i]);
        }
        return isEqual;
    }

    private void regenerateWholeMeshFromStarch () {
        Debug.Log("regenerateMesh");

        lineMesh = null;

        lineMesh = new Mesh ();
        GetComponent<MeshFilter>().mesh = lineMesh;
        GetComponent<MeshRenderer>().material = mat;
        GetComponent<MeshRenderer>().sortingOrder = 20;

        createMeshDataArrays();
    }

    private void updateMeshData () {
        Debug.Log ("updateMeshData");
        updateVertices();
        updateUVs();
        updateTriangles();
        updateMesh();
    }

    /// <summary>
    /// N points give 2N vertices, 2N UVs and (N−1)·6 indices; for example 20 points give 40
    /// vertices and 114 indices.
    /// </summary>
    private void createMeshDataArrays () {
        vertices = new Vector3[pointDatas.Length * 2];
        uvs = new Vector2[vertices.Length];
        triangles = new int[(pointDatas.Length - 1) * 6];
    }

    private void updateVertices() {
        for (int i = 0; i < pointDatas.Length; i++) {
            Vector3 centerPos = pointDatas[i].localPos;
            float width = pointDatas[i].width;

            // Endpoint mode
            if (i == 0 || i == pointDatas.Length - 1) {
                // Endpoints use made-up neighbours at x−1 and x+1. The two directions are
                // opposite, so their bisector is zero and is replaced by up. Their dot product is
                // −1, so the width scale is 0.7 − 0.3 = 0.4.
                Vector3 leftPos = pointDatas[i].localPos - new Vector2(1f, 0f);
                Vector3 centerPos2 = pointDatas[i].localPos;
                Vector3 rightPos = pointDatas[i].localPos + new Vector2(1f, 0f);
                Vector3 l1 = (leftPos - centerPos2).normalized;
                Vector3 l2 = (rightPos - centerPos2).normalized;

                Vector3 widthDir = (l1 + l2) / 2f;
                if (Mathf.Abs(widthDir.y) < 0.01f) {
                    widthDir = new Vector3(0f, 1f, 0f);
                }
                widthDir.Normalize();
                float widthMagnitude = 0.7f + 0.3f * Vector3.Dot(l1, l2);

                if (widthDir.y > 0) {
                    Vector3 topPos = centerPos + widthDir * width * widthMagnitude;
                    Vector3 bottomPos = centerPos - widthDir * width * widthMagnitude;
                    vertices[2 * i] = topPos;
                    vertices[2 * i + 1] = bottomPos;
                } else {
                    Vector3 bottomPos = centerPos - widthDir * width * widthMagnitude;
                    Vector3 topPos = centerPos + widthDir * width * widthMagnitude;
                    vertices[2 * i] = bottomPos;
                    vertices[2 * i + 1] = topPos;
                }

            // Normal mode
            } else {
                
                Vector3 leftPos = pointDatas[i - 1].localPos;
                Vector3 centerPos2 = pointDatas[i].localPos;
                Vector3 rightPos = pointDatas[i + 1].localPos;
                Vector3 l1 = (leftPos - centerPos2).normalized;
                Vector3 l2 = (rightPos - centerPos2).normalized;

                // The bisector of the unit directions to both neighbours sets the offset, and the
                // scale 0.7 + 0.3·dot grows as the bend sharpens. A straight run gives a zero
                // bisector, forced to up, with scale 0.4. Example: neighbours at (−1,0) and (1,1)
                // around (0,0) give dot ≈ −0.707 and scale ≈ 0.49.
                Vector3 widthDir = (l1 + l2) / 2f;
                if (Mathf.Abs(widthDir.y) < 0.01f) {
                    widthDir = new Vector3(0f, 1f, 0f);
                }
                widthDir.Normalize();
                float widthMagnitude = 0.7f + 0.3f * Vector3.Dot(l1, l2);

                // Vertex 2i always gets the higher y and 2i+1 the lower, whatever the sign of the
                // bisector, so triangle winding stays the same along the line.
                if (widthDir.y > 0) {
                    Vector3 topPos = centerPos + widthDir * width * widthMagnitude;
                    Vector3 bottomPos = centerPos - widthDir * width * widthMagnitude;
                    vertices[2 * i] = topPos;
                    vertices[2 * i + 1] = bottomPos;
                } else {
                    Vector3 bottomPos = centerPos - widthDir * width * widthMagnitude;
                    Vector3 topPos = centerPos + widthDir * width * widthMagnitude;
                    vertices[2 * i] = bottomPos;
                    vertices[2 * i + 1] = topPos;
                }

            }
        }
    }

    private void updateUVs () {
        for (int i = 0; i < pointDatas.Length; i++) {
            // u runs from 0 to 1 along the line, for example 0, 0.25, 0.5, 0.75 and 1 for 5
            // points; v is 0 on the upper edge and 1 on the lower.
            float u = (float)i / (float)(pointDatas.Length - 1);
            uvs[2 * i] = new Vector2(u, 0f);
            uvs[2 * i + 1] = new Vector2(u, 1f);
        }
    }

    private void updateTriangles () {
        // Segment i uses vertices 2i to 2i+3 as triangles (2i+1, 2i, 2i+2) and (2i+1, 2i+2, 2i+3).
        for (int i = 0; i < pointDatas.Length - 1; i++) {
            triangles[i * 6] = 2 * i + 1;
            triangles[i * 6 + 1] = 2 * i;
            triangles[i * 6 + 2] = 2 * i + 2;
            triangles[i * 6 + 3] = 2 * i + 1;
            triangles[i * 6 + 4] = 2 * i + 2;
            triangles[i * 6 + 5] = 2 * i + 3;
        }
    }

    private void updateMesh () {
        // Vertices are set before triangles, since Unity rejects triangle indices beyond the
        // current vertex count.
        lineMesh.vertices = vertices;
        lineMesh.uv = uvs;
        lineMesh.triangles = triangles;
    }

}
