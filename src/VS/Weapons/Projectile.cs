/*
 * Asset describing a projectile: hit radius, prefabs, top speed, travel limit, and whether and how
 * it turns toward a tracked target.
 */
using UnityEngine;
using System;
using VS.Ships;
using VS.Assets;

namespace VS.Weapons
{
  [Serializable]
  [@VSAsset]
  public class Projectile : ScriptableObject
  {
    [RangeAttribute(0f, 1f)]
    public float hitSize = .1f;
    public GameObject prefab;
    public GameObject prefabOnExit;
    public GameObject prefabOnHit;
    public float speed;
    public float maxDist;
    public bool tracks = false;
    /// <summary>
    /// Turn rates for each direction, read by Track; forward also scales how far ahead of the
    /// target it aims.
    /// </summary>
    public OmniDirection turn;

    private void OnEnable()
    {

    }
  }
}
