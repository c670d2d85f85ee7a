using UnityEngine;

/// <summary>
/// Picks random mesh-local points inside a closed mesh by rejection sampling its bounds. Uses
/// UnityEngine.Random, so results repeat for the same Random.seed.
/// </summary>
public static class SelectRandomMeshPoints
{
    // Attempts before giving up and returning the fallback point.
    const int MaxTries = 100;

    // Oblique so the parity ray rarely runs exactly through the edges or corners of meshes
    // built along the axes (e.g. the octahedron sphere).
    static readonly Vector3 rayDirection = new Vector3(0.2673f, 0.8018f, 0.5345f).normalized;

    /// <summary>
    /// Mean of the mesh's vertices in mesh space; zero for an empty mesh.
    /// </summary>
    public static Vector3 GetCenterPoint(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        if (vertices.Length == 0)
        {
            return Vector3.zero;
        }
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < vertices.Length; i++)
        {
            sum += vertices[i];
        }
        return sum / vertices.Length;
    }

    /// <summary>
    /// Random point inside a closed, possibly non-convex mesh: a point counts as inside when a ray
    /// from it crosses the surface an odd number of times. Returns center if no try succeeds.
    /// </summary>
    public static Vector3 GetRandomPointInsideNonConvex(Mesh mesh, Vector3 center)
    {
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        Bounds bounds = mesh.bounds;

        for (int i = 0; i < MaxTries; i++)
        {
            Vector3 p = GetRandomPointInBounds(bounds);
            if (CountRayCrossings(vertices, triangles, p, rayDirection) % 2 == 1)
            {
                return p;
            }
        }
        return center;
    }

    /// <summary>
    /// Random point inside a convex mesh: inside means behind every triangle plane. Returns the
    /// center point if no try succeeds.
    /// </summary>
    public static Vector3 GetRandomPointInsideConvex(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        Bounds bounds = mesh.bounds;

        var planes = new Plane[triangles.Length / 3];
        for (int i = 0; i < planes.Length; i++)
        {
            planes[i] = new Plane(vertices[triangles[i * 3]], vertices[triangles[i * 3 + 1]], vertices[triangles[i * 3 + 2]]);
        }

        for (int i = 0; i < MaxTries; i++)
        {
            Vector3 p = GetRandomPointInBounds(bounds);
            bool inside = true;
            for (int j = 0; j < planes.Length; j++)
            {
                if (planes[j].GetSide(p))
                {
                    inside = false;
                    break;
                }
            }
            if (inside)
            {
                return p;
            }
        }
        return GetCenterPoint(mesh);
    }

    static Vector3 GetRandomPointInBounds(Bounds bounds)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
    }

    // Number of triangles (either winding) hit by the ray from origin along dir (Moller-Trumbore).
    static int CountRayCrossings(Vector3[] vertices, int[] triangles, Vector3 origin, Vector3 dir)
    {
        int crossings = 0;
        for (int i = 0; i + 2 < triangles.Length; i += 3)
        {
            Vector3 a = vertices[triangles[i]];
            Vector3 edge1 = vertices[triangles[i + 1]] - a;
            Vector3 edge2 = vertices[triangles[i + 2]] - a;

            Vector3 pvec = Vector3.Cross(dir, edge2);
            float det = Vector3.Dot(edge1, pvec);
            if (det == 0f)
            {
                // Ray parallel to the triangle (or degenerate triangle).
                continue;
            }
            float invDet = 1f / det;

            Vector3 tvec = origin - a;
            float u = Vector3.Dot(tvec, pvec) * invDet;
            if (u < 0f || u > 1f)
            {
                continue;
            }

            Vector3 qvec = Vector3.Cross(tvec, edge1);
            float v = Vector3.Dot(dir, qvec) * invDet;
            if (v < 0f || u + v > 1f)
            {
                continue;
            }

            // Only hits in front of the origin count.
            if (Vector3.Dot(edge2, qvec) * invDet > 0f)
            {
                crossings++;
            }
        }
        return crossings;
    }
}
