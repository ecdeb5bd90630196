/*
 * Builds a flat six-vertex arrow mesh in code at start, adding a filter and renderer if they are
 * absent and assigning the material.
 */
using UnityEngine;

public class CreateArrowMesh : MonoBehaviour {

	private Mesh mesh;

	public Material material;

	// Use this for initialization
	void Start () {
		mesh = new Mesh();
		
		if(GetComponent<MeshFilter>() == null) {
			gameObject.AddComponent<MeshFilter>();
		}
		if(GetComponent<MeshRenderer>() == null) {
			gameObject.AddComponent<MeshRenderer>();
		}
		
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.sharedMesh = mesh;
		MeshRenderer mr = GetComponent<MeshRenderer>();
		mr.sharedMaterial = material;
		
		calculateMesh();
		
	}
	
	void calculateMesh() {
		Vector3[] verts = new Vector3[6];

		verts[0] = new Vector3(0, 0, 0);
		verts[1] = new Vector3(1, 1, 0);
		verts[2] = new Vector3(2, 1, 0);
		verts[3] = new Vector3(1, 0, 0);
		verts[4] = new Vector3(1, -1, 0);
		verts[5] = new Vector3(2, -1, 0);

		// Shift left by one, then negate: (2,1) becomes (-1,-1) and (0,0) becomes (1,0), so the
		// tip points along +x.
		for(int i = 0; i < verts.Length; i++) {
			verts[i] = verts[i] - new Vector3(1, 0, 0);
			verts[i] = verts[i] * -1;
		}

		mesh.vertices = verts;

		int[] tris = { 0, 1, 3, 1, 2, 3, 0, 3, 4, 3, 5, 4 };
		mesh.triangles = tris;	
	}
	
	/// <summary>
	/// The mesh was created in code, so it is destroyed here.
	/// </summary>
	void OnDestroy() {
		Object.Destroy(mesh);
		mesh = null;
	}
}
