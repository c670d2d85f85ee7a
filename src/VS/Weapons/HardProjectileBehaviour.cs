/*
 * A projectile that accelerates from its launcher's velocity up to projectile.speed and can be
 * shot down through health. It detonates on the nearest swept hit, or on a physical contact, that
 * is not part of its owner's ship. FixedUpdate accelerates it, steers it with the inherited Track,
 * sphere-casts from the last position and removes it past maxDist. Detonate spawns the hit effect,
 * applies damage through OnHit and destroys the projectile; HardProjectileCollision calls Detonate
 * for physical contacts.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using VS.Ships;
using VS.Phys;

namespace VS.Weapons
{
  public class HardProjectileBehaviour : ProjectileBehaviour
  {
    public float acceleration;
    public Collider collider;
    public HardProjectileCollision collision;
    private float currSpeed;
    private Vector3 thrustDir;

    /// <summary>
    /// Seconds since spawn, summed in FixedUpdate; HardProjectileCollision ignores contacts while
    /// this is 0.08 or less.
    /// </summary>
    [HideInInspector]
    [NonSerialized]
    public float lifeTime;
    /// <summary>
    /// Lowered by Damage; at or below 0 the projectile detonates with no target, so nothing takes
    /// damage from it.
    /// </summary>
    public float health = 100;

    private void Start()
    {
      rb = GetComponent<Rigidbody>();
      // The base Start does not run for this class, so the first hit cast starts here, not at
      // the world origin.
      lastPos = transform.position;
      // owner must already be set by SetOwner. The launch velocity is the owner's velocity minus
      // 0.8 × acceleration along it, clamped to the owner's speed. At 50 m/s with acceleration 20
      // it leaves at 34 m/s; at 10 m/s it starts at rest.
      var ownerVel = owner.GetComponent<Rigidbody>().velocity;
      rb.velocity = ownerVel - Vector3.ClampMagnitude(ownerVel.normalized * acceleration * 0.8f, ownerVel.magnitude);
      // FixedUpdate sets the velocity from currSpeed, so it speeds up from this launch speed ahead.
      currSpeed = Vector3.Dot(rb.velocity, transform.forward);
    }

    private void Update()
    {

    }

    /// <summary>
    /// The amount is scaled by Weapon.GetDamageMod for the weapon's class against the ship class of
    /// this projectile's own owner.
    /// </summary>
    public void Damage(ShipBehaviour damager, Weapon weapon, Projectile hit, float amount, bool ignoreShields = true)
    {
      if (weapon != null)
        amount = amount * Weapon.GetDamageMod(weapon.classification, owner.GetComponent<ShipBehaviour>().ship.shipClass);
      health -= amount;
      if (health <= 0)
        Detonate(null);
    }

    public void Detonate(Transform who)
    {
      // Detonates once: its collider goes off, so a second contact in the same physics step (another
      // collider of the ship hit, HardProjectileCollision) or a second hit does nothing.
      if (!collider.enabled)
        return;
      collider.enabled = false;
      if (projectile.prefabOnHit != null)
      {
        GameObject deathEff = Instantiate(projectile.prefabOnHit, transform.position, Quaternion.LookRotation(transform.forward));
        deathEff.transform.SetParent(who, true);
        deathEff.transform.rotation = Quaternion.LookRotation(transform.forward);
        OnHit(who);
        Destroy(deathEff, 5);
      }

      // The rigidbody goes at once so the projectile stops moving; any listed objects are
      // destroyed now, while the rest remains for 1 s.
      Destroy(GetComponent<Rigidbody>());
      if (objectsToDestroyOnHit.Length == 0)
        Destroy(gameObject);
      else
      {
        Destroy(gameObject, 1f);
        foreach (GameObject go in objectsToDestroyOnHit)
          Destroy(go);
      }
      Destroy(this);
    }

    private void FixedUpdate()
    {
      // With acceleration 20 and a fixedDeltaTime of 0.02, speed rises by 0.4 per step, so it can
      // end up to one step's gain above projectile.speed.
      if (currSpeed < projectile.speed)
        currSpeed += acceleration * Time.fixedDeltaTime;
      rb.velocity = transform.forward * currSpeed;

      if (projectile.tracks && tracked != null && (distanceTraveled < trackingDist || trackingDist <= 0))
      {
        if (trackedRB == null)
          trackedRB = tracked.GetComponent<Rigidbody>();
        // Computed once, on the first tracked step, as (0.05 + trackingDistMod) times the distance
        // to the target (nudged slightly by its velocity) plus 1. For example, it is 106 for mod 1
        // and a still target 100 away. Tracking stops once distanceTraveled reaches it.
        if (trackingDist <= 0)
          trackingDist = (0.05f + trackingDistMod) * (tracked.position + (trackedRB.velocity * (tracked.position - transform.position).magnitude / (projectile.speed) * 0.001f) - transform.position).magnitude + 1;
        Track(tracked, trackedRB);
      }
      else
        rb.angularVelocity = Vector3.Lerp(rb.angularVelocity, Vector3.zero, 0.25f);


      var ray = new Ray(lastPos, transform.position - lastPos);
      float dist = Vector3.Distance(lastPos, transform.position);
      int layerMask = ~(1 << LayerMask.NameToLayer("Unhittable") | 1 << LayerMask.NameToLayer("Clickable"));
      // The cast runs past the step by the collider's x and y extents, so it reaches further ahead
      // than the base class sweep.
      RaycastHit[] hits = Physics.SphereCastAll(ray, projectile.hitSize, dist + collider.bounds.extents.x + collider.bounds.extents.y, layerMask);
      hits = PhysUtils.SortHitsClosest(hits, lastPos, transform.position);

      if (hits != null && hits.Length > 0)
      {
        // Unlike the base class, hits on the owner's ship or on the projectile itself are skipped,
        // and the nearest other hit detonates it.
        for (int i = 0; i < hits.Length; i += 1)
        {
          Transform other = GetOwningShip(hits[i].collider.gameObject.transform);
          if (other.gameObject != owner && other.gameObject != this.gameObject)
          {
            Detonate(hits[i].transform);
            break;
          }
        }

      }

      distanceTraveled += rb.velocity.magnitude * Time.fixedDeltaTime;

      if (distanceTraveled >= projectile.maxDist)
        Destroy(gameObject);

      lastPos = transform.position;
      lifeTime += Time.fixedDeltaTime;
    }

    #region UNET

    private void UNetVersion()
    {

    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
      bool dirty = default(bool);
      var serialized = base.OnSerialize(writer, forceAll);
      return dirty || serialized;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
      base.OnDeserialize(reader, initialState);
    }
    #endregion
  }
}
