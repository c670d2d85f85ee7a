/*
 * At start, turns the assigned filter's mesh inside out by negating each normal and reversing each
 * triangle's winding, then gives the flipped mesh to this object's MeshCollider.
 */
using UnityEngine;

public class InvertNormals : MonoBehaviour {
    public MeshFilter meshFilter;

    // Use this for initialization
    void Start () {
        DoInvertNormals();
	}

    void DoInvertNormals() {
        Mesh m = meshFilter.mesh;
        Vector3[] normals = m.normals;
        for (int i = 0; i < normals.Length; i++)
            normals[i] = -normals[i];
        m.normals = normals;

        for (int submesh = 0; submesh < m.subMeshCount; submesh++) {
            int[] triangles = m.GetTriangles(submesh);
            for (int i = 0; i < triangles.Length; i += 3) {
                // Swapping the first two indices of each triple reverses its winding, which flips
                // the face's front side.
                int temp = triangles[i];
                triangles[i] = triangles[i + 1];
                triangles[i + 1] = temp;
            }
            m.SetTriangles(triangles, submesh);
        }

        GetComponent<MeshCollider>().sharedMesh = meshFilter.mesh;
    }

	// Update is called once per frame
	void Update () {
		
	}
}
