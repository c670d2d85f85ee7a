/*
 * Keeps a list of ships within sensorData.range of this object. Start launches a coroutine that
 * waits a staggered delay and then runs Search every 20 physics steps. Search first drops targets
 * that are gone, at zero hull or out of range. It then adds every other active ship in range that
 * isn't already listed, marking each one as an enemy.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using VS.Ships;

namespace VS.Sensor
{
  public class SensorBehaviour : MonoBehaviour
  {
    #region Interface
    public Sensor sensorData;
    public List<Target> targets;
    static public SensorBehaviour local;
    #endregion

    private static int nextUpdaterSchedule = 0;

    private void Start()
    {
      if (sensorData == default(Sensor))
      {
        Debug.LogError("Sensor Behaviour has no sensorData!");
        Destroy(this);
        return;
      }
      if (targets == null)
        targets = new List<Target>();
      StopAllCoroutines();
      // The interval is 20 fixed steps, for example 0.4 s at a fixedDeltaTime of 0.02.
      StartCoroutine(Updater(Time.fixedDeltaTime * 20, Search));
    }

    public float GetDistance(Target t)
    {
      if (t.transform != null && this != null)
        return Vector3.Distance(t.transform.position, transform.position);
      return 0;
    }

    public float GetDistance(Transform t)
    {
      if (t != null && this != null)
        return Vector3.Distance(t.position, transform.position);
      return 0;
    }

    private void ValidateCurrentTargets()
    {
      // i advances only when the current target is kept, since RemoveAt shifts the next target
      // into slot i. For [A, B, C] with B dead, A is kept, B is removed, and C is then checked at
      // index 1.
      for (int i = 0; i < targets.Count; i += 0)
      {
        bool validated = true;
        if (targets[i].ship == null)
        {
          targets.RemoveAt(i);
          validated = false;
          Debug.Log("A sensor target was destroyed!");
          continue;
        }
        if (targets[i].ship.GetHull() <= 0)
        {
          targets.RemoveAt(i);
          validated = false;
          continue;
        }
        // A target at exactly range is dropped, which matches Search, since Search adds ships only
        // when they are below range.
        if (GetDistance(targets[i]) >= sensorData.range)
        {
          targets.RemoveAt(i);
          validated = false;
          continue;
        }
        if (validated)
          i += 1;
      }
    }

    private int Search() // Return Number of new additions
    {
      // Validate targets
      ValidateCurrentTargets();
      // Search
      int newTargets = 0; // Return Number of new additions
      foreach (var ship in Engine.inst.activeShips)
      {
        if (ship == null)
          continue;
        if (ship.transform != transform && !HasTarget(ship.transform)) // Is not this ship and not already being watched
          if (ship.transform != transform)
            if (GetDistance(ship.transform) < sensorData.range)
            {
              targets.Add(new Target(ship.transform, true));
              newTargets += 1;
            }
      }
      return newTargets;
    }

    public bool HasTarget(Transform t)
    {
      foreach (Target target in targets)
        if (target.transform == t)
          return true;
      return false;
    }

    [Serializable]
    public class Target
    {
      public Transform transform;
      public ShipBehaviour ship;
      public bool enemy;

      public Target(Transform t, bool enemy)
      {
        this.transform = t;
        this.ship = t.GetComponent<ShipBehaviour>();
        this.enemy = enemy;
      }
    }

    #region Recursion
    private IEnumerator Updater(float interval, Func<int> callback)
    {
      if (interval > 0)
      {
        // The delay is the time to the next whole second plus counter/60: at Time.time 12.3 with
        // counter 3 it is 0.7 + 0.05 = 0.75 s. The counter is static and only grows, so each
        // sensor started later gets a further 1/60 s offset.
        var scheduleDelay = (1 - (Time.time - Mathf.Floor(Time.time))) + ((float)nextUpdaterSchedule / 60);
        nextUpdaterSchedule += 1;
        yield return new WaitForSeconds(scheduleDelay);
        // this compares null once the component is destroyed, which ends the loop; a non-positive
        // interval skips searching entirely.
        while (this != null)
        {
          callback();
          yield return new WaitForSeconds(interval);
        }
      }
      yield return null;
    }
    #endregion
  }
}
