using UnityEngine;

using System;
using VS.Assets;

namespace VS.Power
{
  [Serializable]
  [@VSAsset]
  public class PowerCore : ShipHeatedComponent
  {
    /// <summary>
    /// Units come from the field comments: amount is a capacity in kWh and regen is in kWh per
    /// second.
    /// </summary>
    public float amount; // Generator capacity in kWh
    public float regen; // Recovery in kWh/sec
    /// <summary>
    /// Performance drop runs between criticalMinHeat and criticalMaxHeat, so the min value should
    /// not be above the max value.
    /// </summary>
    public float criticalMinHeat; // Heat at which the core's performance begins to drop
    public float criticalMaxHeat; // Heat at which the core's performance drop will reach its max
    public float heatGeneration; // Heat generation at normal performance
  }
}
