using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a unit sphere by subdividing the eight faces of an octahedron and pushing every vertex
/// onto the sphere. Vertices are laid out in latitude rings from the south to the north pole;
/// each ring repeats its first vertex at the end (u = 0 and u = 1) and each pole is split into
/// one vertex per octant, so the longitude/latitude UVs never wrap. Only these seam duplicates
/// share a position, which is what AsteroidGenerator.GetEdgeVertIDs looks for.
/// </summary>
public static class OctahedronSphereCreator
{
    // Corners of the equator in the order longitude (u) grows, starting and ending on the seam.
    static readonly Vector3[] directions =
    {
        Vector3.forward,
        Vector3.left,
        Vector3.back,
        Vector3.right,
        Vector3.forward
    };

    // 6 subdivisions give 16,519 vertices; 7 would pass Unity's 65,535 vertex limit.
    const int MaxSubdivisions = 6;

    public static Mesh Create(int subdivisions)
    {
        if (subdivisions < 0)
        {
            Debug.LogWarning("Octahedron sphere subdivisions increased to the minimum, which is 0.");
            subdivisions = 0;
        }
        else if (subdivisions > MaxSubdivisions)
        {
            Debug.LogWarning("Octahedron sphere subdivisions decreased to the maximum, which is " + MaxSubdivisions + ".");
            subdivisions = MaxSubdivisions;
        }

        // Steps along each octahedron edge.
        int resolution = 1 << subdivisions;
        int rows = resolution * 2 + 1;

        var vertices = new List<Vector3>();
        var uv = new List<Vector2>();
        var rowStart = new int[rows];

        for (int row = 0; row < rows; row++)
        {
            rowStart[row] = vertices.Count;
            // Steps from the nearer pole; a ring of that level has 4 * level edges around it.
            int level = Mathf.Min(row, rows - 1 - row);
            float height = (float)(row - resolution) / resolution;

            if (level == 0)
            {
                // One pole vertex per octant, each with u in the middle of its octant.
                Vector3 pole = height < 0f ? Vector3.down : Vector3.up;
                for (int q = 0; q < 4; q++)
                {
                    vertices.Add(pole);
                    uv.Add(new Vector2((q + 0.5f) / 4f, height < 0f ? 0f : 1f));
                }
                continue;
            }

            float ringSize = (float)level / resolution;
            Vector3 seam = Vector3.zero;
            for (int j = 0; j <= level * 4; j++)
            {
                Vector3 v;
                if (j == level * 4)
                {
                    // Exact copy of the ring's first vertex, so the two compare equal.
                    v = seam;
                }
                else
                {
                    int q = j / level;
                    float t = (float)(j % level) / level;
                    // Point on the octahedron (|x| + |y| + |z| = 1), then moved onto the sphere.
                    v = Vector3.Lerp(directions[q], directions[q + 1], t) * ringSize;
                    v.y = height;
                    v = v.normalized;
                    if (j == 0)
                    {
                        seam = v;
                    }
                }
                vertices.Add(v);
                uv.Add(GetUV(v, j, level * 4));
            }
        }

        var triangles = new List<int>(resolution * resolution * 8 * 3);
        for (int row = 1; row < rows; row++)
        {
            bool lowerHalf = row <= resolution;
            // Each band joins a ring ("outer") to its neighbour one step closer to the pole ("inner").
            int outerRow = lowerHalf ? row : row - 1;
            int innerRow = lowerHalf ? row - 1 : row;
            int level = Mathf.Min(outerRow, rows - 1 - outerRow);
            int outer = rowStart[outerRow];
            int inner = rowStart[innerRow];

            for (int q = 0; q < 4; q++)
            {
                for (int t = 0; t < level; t++)
                {
                    int o0 = outer + q * level + t;
                    int o1 = o0 + 1;
                    // Pole rows hold one vertex per octant instead of a ring.
                    int i0 = level == 1 ? inner + q : inner + q * (level - 1) + t;
                    AddTriangle(triangles, lowerHalf, o0, o1, i0);
                    if (t < level - 1)
                    {
                        AddTriangle(triangles, lowerHalf, i0, o1, i0 + 1);
                    }
                }
            }
        }

        Vector3[] vertexArray = vertices.ToArray();
        var mesh = new Mesh();
        mesh.name = "Octahedron Sphere";
        mesh.vertices = vertexArray;
        // On a unit sphere the outward normal is the position itself.
        mesh.normals = vertexArray;
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateBounds();
        return mesh;
    }

    // Winding (a, b, c) faces outwards in the southern half (Unity draws clockwise triangles as
    // front faces); the northern half is its mirror image, so it is reversed there.
    static void AddTriangle(List<int> triangles, bool lowerHalf, int a, int b, int c)
    {
        triangles.Add(a);
        triangles.Add(lowerHalf ? b : c);
        triangles.Add(lowerHalf ? c : b);
    }

    static Vector2 GetUV(Vector3 v, int index, int ringLength)
    {
        float u;
        if (index == 0)
        {
            u = 0f;
        }
        else if (index == ringLength)
        {
            u = 1f;
        }
        else
        {
            // Longitude grows from +z towards -x (0.25), -z (0.5) and +x (0.75).
            u = Mathf.Atan2(v.x, v.z) / (-2f * Mathf.PI);
            if (u < 0f)
            {
                u += 1f;
            }
        }
        float latitude = Mathf.Atan2(v.y, Mathf.Sqrt(v.x * v.x + v.z * v.z));
        return new Vector2(u, latitude / Mathf.PI + 0.5f);
    }
}
