/*
 * Sensor asset holding range, the distance within which SensorBehaviour keeps ships as targets.
 */
using System;
using UnityEngine;
using VS.Assets;
using VS.Ships;

namespace VS.Sensor
{
  [Serializable]
  [@VSAsset]
  public class Sensor : ScriptableObject
  {
    public float range;
  }
}
