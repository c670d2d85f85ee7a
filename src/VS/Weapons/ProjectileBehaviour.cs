/*
 * Base projectile, launched at projectile.speed along its forward axis. Each physics step it
 * sweeps a sphere from its previous position to its current one. On a nearest hit that is not on
 * its owner's ship, it spawns the hit effect, damages the struck ship or shield and destroys
 * itself. Optional tracking turns it toward a point ahead of the target for a limited distance.
 * Its lights are switched off beyond 5 units from the main camera.
 */
using UnityEngine;
using UnityEngine.Networking;
using VS.Ships;
using VS.Phys;
using VS.Assets;
using VS.Shields;

namespace VS.Weapons
{
  public class ProjectileBehaviour : NetworkBehaviour
  {
    public Projectile projectile;

    /// <summary>
    /// Summed from speed times step, and checked against both maxDist and trackingDist.
    /// </summary>
    protected float distanceTraveled = 0;
    protected Rigidbody rb;
    protected Vector3 lastPos;
    /// <summary>
    /// The ship root found by GetOwningShip, so hits on any child collider of the firing ship count
    /// as the owner.
    /// </summary>
    protected GameObject owner;
    protected Weapon weapon;

    /// <summary>
    /// These are destroyed right on hit, while the projectile object itself lingers for 3 s.
    /// </summary>
    public GameObject[] objectsToDestroyOnHit;
    private Light[] lights;

    protected Rigidbody trackedRB;
    public Transform tracked;
    /// <summary>
    /// 0 means not yet computed; FixedUpdate sets it on the first tracked step.
    /// </summary>
    protected float trackingDist;
    public float trackingDistMod = 1;

    private void Start()
    {
      rb = GetComponent<Rigidbody>();
      lastPos = transform.position;
      // VelocityChange adds projectile.speed along local forward regardless of mass.
      rb.AddRelativeForce(Vector3.forward * projectile.speed, ForceMode.VelocityChange);

      lights = GetComponents<Light>();

      if (Vector3.Distance(transform.position, Camera.main.transform.position) > 5)
        foreach (Light light in lights)
          light.enabled = false;
    }

    public void SetOwner(GameObject owner, Weapon weapon)
    {
      this.owner = GetOwningShip(owner.transform).gameObject;
      this.weapon = weapon;
    }

    /// <summary>
    /// Climbs parents until one has a ShipBehaviour or the root is reached. A part with no ship
    /// above it returns the root itself.
    /// </summary>
    public static Transform GetOwningShip(Transform t)
    {
      if (t == null)
        return null;
      Transform firstParent = t;
      while (firstParent.GetComponent<ShipBehaviour>() == null && firstParent.parent != null)
        firstParent = firstParent.parent;
      return firstParent;
    }

    private void FixedUpdate()
    {
      if (projectile.tracks && tracked != null && (distanceTraveled < trackingDist || trackingDist <= 0))
      {
        if (trackedRB == null)
          trackedRB = tracked.GetComponent<Rigidbody>();
        if (trackingDist <= 0)
          trackingDist = (0.05f + trackingDistMod) * (tracked.position + (trackedRB.velocity * (tracked.position - transform.position).magnitude / (projectile.speed) * 0.001f) - transform.position).magnitude + 1;
        Track(tracked, trackedRB);
      }
      else
        rb.angularVelocity = Vector3.Lerp(rb.angularVelocity, Vector3.zero, 0.25f);


      var ray = new Ray(lastPos, transform.position - lastPos);
      float dist = Vector3.Distance(lastPos, transform.position);
      int layerMask = ~(1 << LayerMask.NameToLayer("Unhittable") | 1 << LayerMask.NameToLayer("Clickable"));
      RaycastHit[] hits = Physics.SphereCastAll(ray, projectile.hitSize, dist, layerMask);
      hits = PhysUtils.SortHitsClosest(hits, lastPos, transform.position);

      // Only the nearest hit is checked: when it belongs to the owner, this step records no hit
      // even if other hits lie beyond it.
      if (hits != null && hits.Length > 0 && GetOwningShip(hits[0].collider.gameObject.transform).gameObject != owner)
      {
        if (projectile.prefabOnHit != null)
        {
          // The effect sits at the hit point facing the surface normal and is parented to the
          // struck collider, so it moves with it.
          GameObject deathEff = Instantiate(projectile.prefabOnHit, hits[0].point, Quaternion.LookRotation(hits[0].normal));
          deathEff.transform.SetParent(hits[0].collider.transform, true);
          deathEff.transform.rotation = Quaternion.LookRotation(hits[0].normal);
          OnHit(hits[0].transform);
          Destroy(deathEff, 5);
        }

        Destroy(GetComponent<Rigidbody>());
        if (objectsToDestroyOnHit.Length == 0)
          Destroy(gameObject);
        else
        {
          Destroy(gameObject, 3f);
          foreach (GameObject go in objectsToDestroyOnHit)
            Destroy(go);
        }
        Destroy(this);
      }

      // Lights are toggled every step and are on only within 5 units of the main camera.
      if (Vector3.Distance(transform.position, Camera.main.transform.position) > 5)
        foreach (Light light in lights)
          light.enabled = false;
      else
        foreach (Light light in lights)
          light.enabled = true;

      distanceTraveled += rb.velocity.magnitude * Time.fixedDeltaTime;

      if (distanceTraveled >= projectile.maxDist)
        Destroy(gameObject);

      lastPos = transform.position;
    }

    protected void Track(Transform other, Rigidbody otherRB)
    {
      if (other == null)
        return;
      if (other == null)
        return;
      // The aim point leads the target by its velocity times 500 / turn.forward, for example by
      // twice its velocity when turn.forward is 250.
      Vector3 lookDir = other.position + (otherRB.velocity * (500000 / projectile.turn.forward) * 0.001f) - transform.position;
      Quaternion look = Quaternion.LookRotation(lookDir.normalized);
      // The cross product's length is the sine of the angle off target, capped at 1, and its
      // direction is the axis to turn about.
      Vector3 diff = Vector3.Cross(transform.forward, lookDir.normalized);
      if (diff.magnitude > 1) diff.Normalize();
      float forwardDist = Vector3.Dot(transform.forward, (lookDir));
      // Turns only while the cosine of the angle off target is below 1/1.001, about 2.6 degrees;
      // closer than that, the current angular velocity is kept.
      if (forwardDist * 1.001f < lookDir.magnitude)
      {
        var d = diff;
        // Each axis uses the turn rate for its sign (up or down on x, right or left on y, forward
        // or backward on z), times TORQUE_MOD and the step, and replaces the angular velocity
        // outright.
        var vel = new Vector3(
          (d.x >= 0 ? projectile.turn.up : projectile.turn.down) * d.x * ShipMotor.TORQUE_MOD * Time.fixedDeltaTime,
          (d.y >= 0 ? projectile.turn.right : projectile.turn.left) * d.y * ShipMotor.TORQUE_MOD * Time.fixedDeltaTime,
          (d.z >= 0 ? projectile.turn.forward : projectile.turn.backward) * d.z * ShipMotor.TORQUE_MOD * Time.fixedDeltaTime);
        rb.angularVelocity = vel;
      }
    }

    /// <summary>
    /// Needs both a target and an owner. A shield hit notifies the shield and damages its ship
    /// while that ship still has hull. Any other hit climbs parents until it finds a ShipBehaviour
    /// or a HardProjectileBehaviour, and damages whichever is found; damage to a hard projectile
    /// lowers its health.
    /// </summary>
    protected void OnHit(Transform who)
    {
      if (who == null)
        return;
      if (owner == null)
        return;
      var ownerShipBehaviour = owner.GetComponent<ShipBehaviour>();
      if (who.gameObject.layer == LayerMask.NameToLayer("Shield"))
      {
        var shieldLink = who.GetComponent<ShieldLinkDamageBehaviour>();
        shieldLink.shieldBehaviour.Hit();
        if (owner != null &&
              projectile != null &&
              weapon != null &&
        shieldLink.ship.GetHull() > 0)
          shieldLink.ship.Damage(ownerShipBehaviour, weapon, projectile, weapon.damage, false);
      }
      else
      {
        var other = who.GetComponent<ShipBehaviour>();
        var otherHitbox = who.GetComponent<HardProjectileBehaviour>();
        while (other == null && otherHitbox == null && who.root != who)
        {
          who = who.parent;
          other = who.GetComponent<ShipBehaviour>();
          otherHitbox = who.GetComponent<HardProjectileBehaviour>();
        }

        if (other == null && otherHitbox == null)
          return;

        if (owner != null &&
              projectile != null &&
              weapon != null)
        {
          // As on the shield, a ship already at 0 hull takes no more damage, so two hits in one
          // step kill it once.
          if (other != null && other.GetHull() > 0)
            other.Damage(ownerShipBehaviour, weapon, projectile, weapon.damage, false);
          if (otherHitbox != null)
            otherHitbox.Damage(ownerShipBehaviour, weapon, projectile, weapon.damage, false);
        }
      }
    }

    #region UNET

    private void UNetVersion()
    {

    }

    /// <summary>
    /// There is no synced state: nothing is written and nothing is reported dirty.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
      return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {

    }
    #endregion
  }
}
