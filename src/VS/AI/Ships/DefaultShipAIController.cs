// Each ship has one of such

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using VS.Ships;

namespace VS.AI.Ships {
    /// <summary>
    /// Drives one ship: gathers hostile ships into targets, then hunts or flees from targets[0] and
    /// fires every mounted weapon at it each frame.
    /// </summary>
    public class DefaultShipAIController : NetworkBehaviour {
        public float targetRange = 100;
        /// <summary>
        /// Search radius used instead of targetRange when this ship's faction is friendly towards
        /// the local player's faction.
        /// </summary>
        public float targetRangeOwned = 10;
        /// <summary>
        /// Fraction of a projectile's maxDist within which the AI fires, e.g. maxDist 500 at 0.8
        /// gives 400.
        /// </summary>
        public float maxWeaponDistMod = 0.8f;
        /// <summary>
        /// Larger values shrink the random aim offset added in Update.
        /// </summary>
        public float accuracy = 20;
        public List<Target> targets;

        [System.Serializable]
        public class Target {
            public Transform transform;
            public bool enemy;

            public Target(Transform t, bool enemy) {
                transform = t;
                this.enemy = enemy;
            }
        }

        protected ShipBehaviour behaviour = null;
        protected ShipMotor motor = null;
        protected Vector3 currDir;
        /// <summary>
        /// Kept between frames so that the start and stop distances for fleeing can differ.
        /// </summary>
        public bool fleeing = false;
        public Vector3 thrustDir = new Vector3();

        void Start() {
            if (targets == null) {
                targets = new List<Target>();
            }
            behaviour = GetComponent<ShipBehaviour>();
            motor = GetComponent<ShipMotor>();
            // The first search runs at once. The second runs after 1 to 2 seconds.
            StartCoroutine(SearchForEnemies(0));
            // search without delay for any enemies
            StartCoroutine(SearchForEnemies(GetRandomReactionTime() + 1));
            // search for enemies every once in a while
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            motor.useCustomSpeedLimit = true;
        }
        float GetRandomReactionTime() {
            return Random.value;
        }

        /// <summary>
        /// A negative delay invokes the callback in the same frame.
        /// </summary>
        IEnumerator RunDelayed<T>(float delay, UnityEvent<T> callback, T arg) {
            if (delay >= 0) {
                yield return new WaitForSeconds(delay);
            }
            callback.Invoke(arg);
            yield return null;
        }

        bool HasTarget(Transform t) {
            foreach (var target in targets) {
                if (target.transform == t) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds hostile ships found near this ship and along its forward direction to targets,
        /// skipping itself and ships already listed. It does nothing when this ship has no faction.
        /// </summary>
        public IEnumerator SearchForEnemies(float delay) {
            if (behaviour != null && behaviour.faction != null) {
                float radius = 0; // the search radius of the sphere cast
                yield return new WaitForSeconds(delay);
                // The radius depends on the faction's stance towards Player.local, so a local
                // player must exist when this runs.
                radius = behaviour.faction.isFriendlyTowards(Player.local.faction) ? targetRangeOwned : targetRange;
                RaycastHit[] hits = Physics.SphereCastAll(transform.position, radius, transform.forward);
                // while searching for ships, do a sweep with the SphereCast
                foreach (RaycastHit hit in hits) {
                    Transform t = hit.collider.transform;
                    // A ship's tag can sit on a parent of the collider that was hit, so this walks
                    // up the hierarchy, the root included.
                    while (t != null) {
                        if (t.gameObject.tag == "Ship" && t.gameObject != gameObject) {
                            ShipBehaviour otherShip = t.GetComponent<ShipBehaviour>();
                            if (otherShip != null && !HasTarget(t) && otherShip.faction != null && behaviour.faction != null && otherShip.faction.isHostileTowards(behaviour.faction)) {
                                targets.Add(new Target(t, true));
                            }
                        }
                        t = t.parent;
                    }
                }
            }
        }

        void TurnTowardsOld(Transform other) {
            if (other == null) { return; }
            Vector3 dir = other.position - transform.position; // the direction from this ship towards the other one
            // turn this ship towards the other
            Vector3 currDir = transform.forward; // the current direction of this ship
            
            Vector3 inverseDir = transform.InverseTransformPoint(other.position);
            Vector3 relDir = new Vector3(Mathf.Atan2(inverseDir.y, inverseDir.z) * Mathf.Deg2Rad, // pitch
                                        Mathf.Atan2(inverseDir.x, inverseDir.z) * Mathf.Deg2Rad, // yaw
                                        Mathf.Atan2(inverseDir.y, inverseDir.x) * Mathf.Deg2Rad); // roll

            if ((currDir - relDir.normalized).magnitude > 1) {
                motor.Turn(relDir.normalized);
            }
        }

        /// <summary>
        /// Turns towards other and thrusts towards it only while it lies ahead.
        /// </summary>
        void Hunt (Transform other) {
            if (other == null) { return; }
            var dir = other.position - transform.position; // direction ship->target
            var lookDir = Quaternion.LookRotation(dir.normalized);
            var deltaRot = Vector3.Cross(transform.forward, dir.normalized);
            if (deltaRot.magnitude > 1) {
                deltaRot.Normalize();
            }
            // This is the projection of dir on forward, which equals dir.magnitude only when the
            // ship faces the target exactly.
            var dotprod = Vector3.Dot(transform.forward, dir);
            // The 1.001 factor sets a dead zone of about 2.6 degrees (acos 0.999). Inside it the
            // ship stabilises instead of applying torque.
            if (dotprod * 1.001f < dir.magnitude) {
                // this torque makes the ship adjust accordingly to the target
                var ship = behaviour.ship;
                var scaledRot = deltaRot;
                // Each axis uses the ship's turn rate for the sign of that component and is scaled
                // by frame time.
                var realTorque = new Vector3(
                    (scaledRot.x >= 0 ? ship.turn.up : ship.turn.down) * scaledRot.x * ShipMotor.TORQUE_MOD * Time.deltaTime,
                    (scaledRot.y >= 0 ? ship.turn.right : ship.turn.left) * scaledRot.y * ShipMotor.TORQUE_MOD * Time.deltaTime,
                    (scaledRot.z >= 0 ? ship.turn.forward : ship.turn.backward) * scaledRot.z * ShipMotor.TORQUE_MOD * Time.deltaTime
                );
                motor.rb.angularVelocity = realTorque;
            } else {
                motor.AngularCompensator(); // when the ship is directed towards its target, stabilize it so it 
            }
            // With the target behind the ship, it brakes instead of thrusting.
            if (dotprod >= 0)
                thrustDir = transform.InverseTransformVector(dir).normalized;
            else {
                thrustDir = Vector3.zero;
                motor.InertiaCompensator();
            }
            
        }

        /// <summary>
        /// Turns away from other and thrusts straight ahead.
        /// </summary>
        void Flee (Transform other) {
            if (other == null) { return; }
            var dir = other.position - transform.position; // the direction from this ship towards the target
            var angle = Vector3.Angle(transform.forward, dir);               // get the angle between the current direction and
            var axis = Vector3.Cross(transform.forward, dir);                // the desired one
            Vector3 rotAngle = (angle * axis);                               // a vector representing the desired turning angle
            // Negating the axis turns the ship away from the target rather than towards it.
            rotAngle *= -1;
            if (rotAngle.magnitude > 1) {                                    // if the angle is more than a full turn wtih 
                rotAngle.Normalize();
            }
            
            motor.Turn(rotAngle);                                            // try to align the ship to the correct turning angle.
            thrustDir = new Vector3(0,0,1); // and additionally to this, thrust in that direction
        }

        public Vector3 RandomVector3() {
            return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        }

        /// <summary>
        /// Returns false when no targets remain. Null entries are removed only when the first entry
        /// is null.
        /// </summary>
        bool ValidateTargets() {
            if (targets[0].transform == null) {
                targets.RemoveAll(item => item.transform == null);
            }
            if (targets.Count > 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first friendly ship the ray from origin to target passes through, or null if
        /// there is none.
        /// </summary>
        ShipBehaviour FriendlyInBetween(Vector3 origin, Vector3 target) {
            // Colliders on the Unhittable and Clickable layers are ignored.
            int layerMask = ~((1 << LayerMask.NameToLayer("Unhittable")) | (1 << LayerMask.NameToLayer("Clickable"))); // only real objects that can be hit
            Ray ray = new Ray(origin, (target - origin).normalized);
            RaycastHit[] hits = Physics.RaycastAll(ray, Vector3.Distance(target, origin), layerMask);
            foreach (RaycastHit hit in hits) {
                ShipBehaviour otherShip = ShipBehaviour.GetFromChildObject(hit.transform);
                if (otherShip != null && otherShip != behaviour) {
                    // Compares the hit point with the other ship's centre as predicted one frame
                    // ahead. Hits within 1 unit of it do not count.
                    float hitPointDist = ((otherShip.transform.position + otherShip.GetComponent<Rigidbody>().velocity * Time.deltaTime) - ray.GetPoint(hit.distance)).magnitude;
                    if (hitPointDist > 1 && behaviour.faction.isFriendlyTowards(otherShip.faction)) {
                        return otherShip;
                    }
                }
            }
            return null;
        }

        void TryShootAt (int slot, Vector3 target, Transform targetTransform = null) {
            float maxWeaponDist = behaviour.ship.weaponMounts[slot].GetWeapon().projectile.maxDist * maxWeaponDistMod;
            float targetDist = (target - transform.position).magnitude;
            // Does not fire at targets beyond the scaled projectile range.
            if (maxWeaponDist >= targetDist) {
                behaviour.TryShootWeapon(slot, target, targetTransform);
            }
        }

        void Update() {
            currDir = Vector3.forward; // relative, so it means the current direction of the ship
            // the AI part
            if (targets.Count > 0) {
                // if there are any targets, do the AI stuff
                if (!ValidateTargets()) {
                    return;
                }
                if (!fleeing) {
                    // Hysteresis: with speed 50, fleeing starts under 100 units and stops only
                    // past 70 units, so the state does not flip every frame.
                    if (Vector3.Distance(transform.position, targets[0].transform.position) < motor.rb.velocity.magnitude * 2) { // if close to the target
                        fleeing = true; // Flee
                    }
                }
                if (fleeing) {
                    if (Vector3.Distance(transform.position, targets[0].transform.position) > motor.rb.velocity.magnitude * 2 * 0.7f) { // if far enough from the target
                        fleeing = false; // stop fleeing
                    }
                }
                // always face the enemy
                if (!fleeing) {
                    Hunt(targets[0].transform);
                } else {
                    Flee(targets[0].transform);
                }

                // shoot guns
                if (targets[0].transform != null && behaviour.ship.weaponMounts.Count > 0) {
                    // Distance between the two ships' positions one second ahead at their current
                    // velocities. This assumes the target has a Rigidbody.
                    var distance = Vector3.Distance(targets[0].transform.position + targets[0].transform.GetComponent<Rigidbody>().velocity, transform.position + motor.rb.velocity);
                    // The custom speed limit only applies when the ships will be within 2000 units
                    // of each other.
                    motor.useCustomSpeedLimit = distance < 2000;
                    
                    for (int m = 0; m < behaviour.ship.weaponMounts.Count; m++) {
                        // Empty mounts are skipped.
                        if (behaviour.ship.weaponMounts[m].MountedComponent == null) { continue; }
                        float bulletSpeed = behaviour.ship.weaponMounts[m].GetWeapon().projectile.speed;
                        var target = ShipBehaviour.GetIdealAim(transform, targets[0].transform, targets[0].transform.GetComponent<Rigidbody>(), bulletSpeed);
                        // The offset grows with the square root of distance, e.g. distance 400 and
                        // accuracy 20 give up to 1 unit per axis.
                        target += RandomVector3() * 1 * Mathf.Sqrt(distance) / accuracy; // inaccurracy is bigger given a bigger distance.
                        // Holds fire while a friendly ship is on the line from this mount to the
                        // aim point.
                        var anyFriendly = FriendlyInBetween(behaviour.ship.weaponMounts[m].mountSpot.transform.position, target);
                        if (anyFriendly == null) {
                            TryShootAt(m, target, targets[0].transform);
                        } else {
                            Debug.Log("GOT FRIENDLY IN BETWEEN: " + anyFriendly);
                        }
                    }
                }
            } else {
                // else, search for enemies, but with less frequency
                StartCoroutine(SearchForEnemies(GetRandomReactionTime() + 1));
                // stabilize
                motor.AngularCompensator();
                Vector3 velComp = Vector3.zero;
                motor.InertiaCompensator(ref velComp); // stabilize the ship so it doesn't spin aimlessly
                motor.Thrust(velComp);
                thrustDir = Vector3.zero;
            }
            // With no target thrustDir is zero, so the last hunt or flee direction is not applied.
            motor.Thrust(thrustDir);
            // call the motor and give him the direction thrust
            
        }

        /// <summary>
        /// Dropping all targets means the next Update takes the search branch.
        /// </summary>
        public void OnKillObject(ShipBehaviour killed) {
            targets.Clear();
        }








        /// UNET ///
        
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
            // No state is synchronised, so this never reports dirty.
            bool isDirty = false;

            return isDirty;
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState) {
        }

        void UNetVersion() { }
    }
}
