/*
 * Builds a randomized asteroid mesh from a subdivided sphere and turns it into a free-floating
 * physics body. Generate starts a coroutine that, when generateOnStart is set, seeds r and builds
 * mesh and uvEdgeVertIDs itself; otherwise a caller must assign those three before calling it. The
 * vertex displacement runs on a worker thread over the verts copy, and the coroutine polls until
 * that thread ends. AfterGenerationThread then runs on the main thread, writes the vertices back
 * and adds the Rigidbody, MeshFilter and MeshCollider. All randomness comes from r in a fixed draw
 * order, so a seed reproduces the same asteroid only while that order is kept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VS;
using System.Threading;
using System;

[System.Serializable]
public class Seed
{
    public int val;
}

public class AsteroidGenerator : MonoBehaviour
{
    /// <summary>
    /// Lists, for one vertex, the other vertices stored at exactly the same position.
    /// </summary>
    public class SameVertexData
    {
        public int vertexID;
        public List<int> similarVertexID;
    }

    public Seed seed;
    public bool generateOnStart = false;
    /// <summary>
    /// Subdivision level of the base sphere; it also divides the noise amplitude.
    /// </summary>
    public int subdivisions;

    MeshFilter meshFilter;
    MeshCollider meshCollider;
    Rigidbody rb;

    Vector3 force;

    [NonSerialized, HideInInspector]
    public Mesh mesh;
    [NonSerialized, HideInInspector]
    public List<SameVertexData> uvEdgeVertIDs;
#region valueGen
    List<Vector3> verts;
    List<Vector3> meshVerts;
    List<Vector3> distorts;
    List<Vector3> distortsPos;
    [NonSerialized, HideInInspector]
    public System.Random r;
#endregion

#region DisplaceableValues
    public float radius = 50f;
    public float noise = 1f;
    public int distortions = 3;
    [Range(0.1f, 10f)]
    public float distortion = 1f;
#endregion
    /// <summary>
    /// Groups vertex indices that share an exact position, as at UV seams where one point is stored
    /// more than once. Each pair is found from both sides, so for coincident vertices 4 and 9 the
    /// result holds {4: [9]} and {9: [4]}. Entries appear in ascending vertexID order, and a vertex
    /// with no twin gets no entry. The pairwise scan is quadratic in the vertex count.
    /// </summary>
    public static List<SameVertexData> GetEdgeVertIDs(Mesh mesh)
    {
        var res = new List<SameVertexData>();
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            for (int j = 0; j < mesh.vertices.Length; j++)
            {
                if (mesh.vertices[i] == mesh.vertices[j] && i != j)
                {
                    var sameVertex = res.Find(d => d.vertexID == i);
                    if (sameVertex == null)
                    {
                        sameVertex = new SameVertexData();
                        sameVertex.vertexID = i;
                        sameVertex.similarVertexID = new List<int>();
                        sameVertex.similarVertexID.Add(j);
                        res.Add(sameVertex);
                    }
                    else
                    {
                        sameVertex.similarVertexID.Add(j);
                    }
                }
            }
        }
        return res;
    }

    public void Generate()
    {
        StartCoroutine(GenerateCoroutine());
    }

    IEnumerator GenerateCoroutine()
    {
        // Only a self-starting asteroid builds its own mesh and random source; otherwise mesh, r
        // and uvEdgeVertIDs must already be set, as AsteroidFieldGenerator does.
        if (generateOnStart)
        {
            r = new System.Random(seed.val);

            mesh = OctahedronSphereCreator.Create(subdivisions);
            uvEdgeVertIDs = GetEdgeVertIDs(mesh);
        }

        // Works on a copy of the positions so the worker thread touches no Unity object; the
        // result is written back in AfterGenerationThread.
        verts = new List<Vector3>(mesh.vertices);

        Thread thread = new Thread(GenerateActionsThreaded);
        float t = Time.time;
        thread.Start();

        // Polls once per frame until the worker has finished.
        while (thread.IsAlive)
        {
            yield return new WaitForEndOfFrame();
        }

        // Runs on the main thread because it adds components and edits the mesh, which Unity
        // allows only there.
        AfterGenerationThread();

        yield return null;
    }

    void AfterGenerationThread()
    {
        rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = false;
        rb.useGravity = false;
        rb.angularDrag = 0;
        // Mass grows with the cube of the radius: radius 50 gives 50³ × 510 = 63,750,000.
        rb.mass = radius * radius * radius * 10 * 51;

        // Vertices go back before normals and bounds are recalculated, since both are derived from
        // the new positions.
        mesh.SetVertices(verts);
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        meshFilter.mesh = mesh;


        meshCollider = gameObject.AddComponent<MeshCollider>();
        // A moving rigidbody takes only a convex mesh collider.
        meshCollider.convex = true;
        meshCollider.sharedMesh = mesh;

        // Drift velocity is a direction with each axis in [-1, 1) times a factor in [0, 10).
        // VelocityChange applies it regardless of the large mass. These draws follow the worker
        // thread's draws, so their order fixes the drift and spin for a given seed.
        force = new Vector3((float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1) * (float)r.NextDouble() * 10;
        // Spin is scaled by 100 / radius, so a radius-50 asteroid gets a factor below 2 per axis
        // and larger ones get less.
        rb.AddTorque(new Vector3((float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1) * ((float)r.NextDouble() * 100 / radius));
        rb.AddForce(force * 1f, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Worker-thread body. It places distortions random pull points, offsets each vertex by their
    /// averaged pull plus per-vertex noise, and scales the result by radius. It then recentres the
    /// mesh on its bounding box and snaps seam duplicates together.
    /// </summary>
    void GenerateActionsThreaded()
    {
        distorts = new List<Vector3>();
        distortsPos = new List<Vector3>();
        Vector3 minPos = Vector3.one*1000;
        Vector3 maxPos = Vector3.one*(-1000);

        for (var i = 0; i < distortions; i++)
        {
            // Strength per axis lies in [0.1, 1.0); position per axis lies in [-1, 1).
            distorts.Add(new Vector3((float)r.NextDouble() * 0.9f + 0.1f, (float)r.NextDouble() * 0.9f + 0.1f, (float)r.NextDouble() * 0.9f + 0.1f));
            distortsPos.Add(new Vector3((float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1));
        }

        int nSimilarVertices = 0;

        for (int i = 0; i < verts.Count; i++)
        {
            // Noise per axis is in [-1, 1) divided by subdivisions + 1, so finer meshes get
            // smaller jitter: subdivisions 3 and noise 1 give at most ±0.25 before the radius
            // scaling.
            Vector3 noiseVec = new Vector3(((float)r.NextDouble() - 0.5f) * 2f, ((float)r.NextDouble() - 0.5f) * 2f, ((float)r.NextDouble() - 0.5f) * 2f) / (subdivisions + 1) * noise;
            Vector3 distortVec = Vector3.zero;
            for (var j = 0; j < distorts.Count; j++)
            {
                // Nearer points pull harder. The square root of the distance is clamped to [1,
                // 10], so a distance of 4 weights by 1/2 and anything closer than 1 weights by 1.
                distortVec += 1f/ (Mathf.Clamp(Mathf.Sqrt((verts[i] - distortsPos[j]).magnitude), 1f, 10f)) * distorts[j]*distortion;
            }
            // Averages over the pull points; Max(1, …) keeps a distortions value of 0 from
            // dividing by zero.
            distortVec = distortVec * (1f / Math.Max(1, distorts.Count));

            verts[i] = new Vector3(verts[i].x + (distortVec.x) + (noiseVec.x), verts[i].y + (distortVec.y) + (noiseVec.y), verts[i].z + (distortVec.z) + (noiseVec.z)) * radius;

            if (verts[i].x > maxPos.x) maxPos.x = verts[i].x;
            if (verts[i].y > maxPos.y) maxPos.y = verts[i].y;
            if (verts[i].z > maxPos.z) maxPos.z = verts[i].z;

            if (verts[i].x < minPos.x) minPos.x = verts[i].x;
            if (verts[i].y < minPos.y) minPos.y = verts[i].y;
            if (verts[i].z < minPos.z) minPos.z = verts[i].z;
        }

        for (var i = 0; i < verts.Count; i++)
        {
            // Moves the bounding-box centre to the origin. With positive distortion strengths
            // every vertex is pushed toward +x, +y, +z, which would otherwise leave the rock off
            // its pivot.
            verts[i] -= (minPos + maxPos) * 0.5f;
        }

        // Copies each group's first vertex over its twins so the surface doesn't split at seams.
        // Groups run in ascending order, so for twins 4 and 9, vertex 9 first takes 4's position
        // and then 4 takes 9's, which is by now the same. Every set of duplicates therefore ends
        // at the position of its lowest index.
        for (var i = 0; i < uvEdgeVertIDs.Count; i++)
        {
            for (var j = 0; j < uvEdgeVertIDs[i].similarVertexID.Count; j++)
            {
                verts[uvEdgeVertIDs[i].similarVertexID[j]] = verts[uvEdgeVertIDs[i].vertexID];
                nSimilarVertices++;
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // A MeshFilter already on the object is reused; otherwise AfterGenerationThread adds one.
        meshFilter = GetComponent<MeshFilter>();
        if (generateOnStart)
        {
            Generate();
        }

        
    }

    // Update is called once per frame
    void Update()
    {

    }
}

public class RandomizeableAttribute : Attribute
{

}
