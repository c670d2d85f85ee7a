/*
 * Fills a volume mesh with randomly placed, randomly shaped asteroids at startup. Start seeds
 * Unity's random generator, then Generate derives an asteroid count from the volume's size, the
 * density and the mean radius. It places each asteroid at a random point inside the volume mesh,
 * which is the base sphere when none is set. CreateAsteroid gives each child an AsteroidGenerator
 * with its own seed, a copy of one shared sphere mesh and the shared seam groups, and starts its
 * generation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VS.Asteroids
{
    public class AsteroidFieldGenerator : MonoBehaviour
    {
        [System.Serializable]
        public class GenerationData
        {
            [MinMaxSlider(0.1f,1000f)]
            public Vector2 radius;
            [MinMaxSlider(0.01f, 1f)]
            public Vector2 noise;
            [MinMaxSlider(0f, 10f)]
            public Vector2 distortion;

            [Range(0.001f, 1f)]
            public float density = 0.5f;
        }

        [Tooltip("Mesh of which asteroids are to be placed in")]
        public Mesh mesh;
        public bool meshIsConvex;
        public Material material;
        public GenerationData generationData;


        public int seed = int.MaxValue;
        public Vector3 meshScale = Vector3.one;


        List<GameObject> asteroids;
        Mesh octaMesh;
        List<AsteroidGenerator.SameVertexData> uvEdgeVertIDs;

        // Use this for initialization
        void Start() {
            // Seeds UnityEngine.Random, so the same seed gives the same positions, rotations and
            // per-asteroid parameters.
            Random.seed = seed;
            asteroids = new List<GameObject>();
            Generate();
        }

        void Generate()
        {
            // The base sphere uses subdivision 3, matching the subdivisions each asteroid is given
            // in CreateAsteroid.
            octaMesh = OctahedronSphereCreator.Create(3);

            if (mesh == null)
            {
                mesh = octaMesh;
                mesh.RecalculateBounds();
            }

            // The count scales with the bounds diagonal, density and scale length, and inversely
            // with the mean radius. Diagonal 100, density 0.5, meshScale one (length ≈ 1.732) and
            // radius range 10–30 give 100 × 0.5 × 1.732 / 2 ≈ 43 asteroids after truncation.
            int nAsteroids = (int)((mesh.bounds.size.magnitude) * generationData.density * meshScale.magnitude / ((generationData.radius.x + generationData.radius.y) * 0.05f));

            // Seam groups are computed once from the base sphere and shared. This holds because
            // every asteroid mesh is an Instantiate copy with the same vertex order.
            uvEdgeVertIDs = AsteroidGenerator.GetEdgeVertIDs(octaMesh);

            Debug.Log("Generating " + nAsteroids + " Asteroids in field: " + gameObject.name);

            // Fallback for a non-convex field when no random point inside is found.
            Vector3 midPoint = SelectRandomMeshPoints.GetCenterPoint(mesh);

            GameObject asteroid = null;
            for (var i = 0; i < nAsteroids; i++)
            {
                if(meshIsConvex){
                    asteroid = CreateAsteroid(SelectRandomMeshPoints.GetRandomPointInsideConvex(mesh));
                }
                else{
                    asteroid = CreateAsteroid(SelectRandomMeshPoints.GetRandomPointInsideNonConvex(mesh, midPoint));
                }

                asteroids.Add(asteroid);
            }
        }

        GameObject CreateAsteroid(Vector3 pos)
        {
            GameObject res = new GameObject("Asteroid "+asteroids.Count);
            res.transform.SetParent(transform, false);
            // The sampled point is in the volume mesh's own space, so it is scaled per axis by
            // meshScale before it becomes a local position.
            res.transform.localPosition = new Vector3(meshScale.x * pos.x, meshScale.y * pos.y, meshScale.z * pos.z);
            res.transform.rotation = Random.rotationUniform;

            var asteroidGenerator = res.AddComponent<AsteroidGenerator>();
            var renderer = res.AddComponent<MeshRenderer>();

            asteroidGenerator.seed = new Seed();
            // Each asteroid's seed comes from the seeded UnityEngine.Random, so the whole field
            // follows from the field seed.
            asteroidGenerator.seed.val = Random.Range(int.MinValue, int.MaxValue);
            asteroidGenerator.subdivisions = 3;
            asteroidGenerator.radius = Random.Range(generationData.radius.x, generationData.radius.y);
            asteroidGenerator.noise = Random.Range(generationData.noise.x, generationData.noise.y);
            asteroidGenerator.distortions = 3;
            asteroidGenerator.distortion = Random.Range(generationData.distortion.x, generationData.distortion.y);
            // Set here because generateOnStart stays false, so Generate won't create the random
            // source itself.
            asteroidGenerator.r = new System.Random(asteroidGenerator.seed.val);
            // Each asteroid gets its own copy of the shared sphere, since its vertices are
            // overwritten later.
            asteroidGenerator.mesh = Instantiate(octaMesh);
            asteroidGenerator.uvEdgeVertIDs = uvEdgeVertIDs;
            // Generation completes once its worker thread has ended, possibly some frames after
            // this returns.
            asteroidGenerator.Generate();

            asteroidGenerator.GetComponent<MeshRenderer>().material = material;

            return res;
        }

        /// <summary>
        /// Returns false as soon as the point lies on the positive side of any triangle's plane, so
        /// it is a half-space test that only makes sense for a convex mesh.
        /// </summary>
        bool IsPointInsideMesh(Mesh mesh, Vector3 v)
        {
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            for (int i = 0; i < triangles.Length / 3; i++)
            {
                Vector3 a = vertices[triangles[i * 3]];
                Vector3 b = vertices[triangles[i * 3 + 1]];
                Vector3 c = vertices[triangles[i * 3 + 2]];
                if (new Plane(a, b, c).GetSide(v)) return false;
            }
            return true;

        }

        // Update is called once per frame
        void Update()
        {

        }
    }

}
