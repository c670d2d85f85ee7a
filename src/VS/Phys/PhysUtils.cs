/*
 * Orders raycast hits by their distance field, using a repeated nearest-above-last selection
 * rather than a library sort.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VS.Phys
{
    public class PhysUtils
    {
        public PhysUtils()
        {
        }

        public static RaycastHit[] SortHitsClosest(RaycastHit[] hits, Vector3 from, Vector3 to)
        {
            // Null and empty input both return null, not an empty array.
            if (hits == null)
            {
                return null;
            }
            if (hits.Length == 0)
            {
                return null;
            }
            List<RaycastHit> sortedHits = new List<RaycastHit>();
            float lastDistance = 0f;
            RaycastHit closestHit = hits[0];
            for (int i = 0; i < hits.Length; i++)
            {
                // Each pass takes the hit with the smallest distance strictly above the previous
                // pass's. Hits at distance 0, or at 99999 and beyond, are never chosen.
                float closestDistance = 99999f;
                for (int j = 0; j < hits.Length; j++)
                {
                    RaycastHit candidate = hits[j];
                    if (candidate.distance < closestDistance && candidate.distance > lastDistance)
                    {
                        closestDistance = candidate.distance;
                        closestHit = candidate;
                    }
                }
                // The output has exactly as many entries as the input, so once the distinct
                // distances run out the last chosen hit repeats: distances 5, 2, 2 give 2, 5, 5.
                lastDistance = closestDistance;
                sortedHits.Add(closestHit);
            }
            return sortedHits.ToArray();
        }
    }
}
