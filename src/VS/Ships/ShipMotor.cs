/*
 * Moves a ship's Rigidbody from directional input. Thrust turns a local direction into per-axis
 * forces, cuts any side already past its speed limit, pays for the force from the behaviour's
 * power and drives the thruster visuals and sound. Turn and the compensators steer angular and
 * linear velocity toward the input or toward zero. FixedUpdate caps overall speed, or in
 * hyperdrive holds the stored heading and pushes forward. Setup, called from Start, must run
 * before the others because it fetches the Rigidbody, behaviour and ship.
 */
using UnityEngine;
using VS.Thrusters;
using VS.VSMath;

namespace VS.Ships
{
    public class ShipMotor : MonoBehaviour
    {
        Ship ship;
        ShipBehaviour behaviour;
        /// <summary>
        /// Scales every turn rate in Turn; because it is static, changing it affects all motors.
        /// </summary>
        public static float TORQUE_MOD = 0.1f;

        /// <summary>
        /// ship.maxSpeed times the behaviour's modifier, filled by CalcCustomSpeedLimit.
        /// </summary>
        public OmniDirection customSpeedLimit;
        /// <summary>
        /// The limit Thrust picked for the current call, read by LimitVelocity.
        /// </summary>
        public OmniDirection currSpeedLimit;
        public bool useCustomSpeedLimit;
        public bool hyperdrive;

        Quaternion hdStartRot;

        [HideInInspector]
        public Rigidbody rb;

        void Start()
        {
            Setup();
        }

        /// <summary>
        /// Lets Setup run only once even when called before Start.
        /// </summary>
        bool setup;

        public void Setup()
        {
            if (!setup)
            {
                setup = true;
                rb = GetComponent<Rigidbody>();
                behaviour = GetComponent<ShipBehaviour>();
                ship = behaviour.ship;

                customSpeedLimit = new OmniDirection();
                CalcCustomSpeedLimit();
            }
        }

        /// <summary>
        /// Returns a factor of 1 or 0 per side; a side gets 0 when local velocity along it already
        /// exceeds its limit, so Thrust adds no more force that way but can still push back.
        /// Example: forward limit 50 and local z 55 zero forward while backward stays 1. Only one
        /// side of each opposed pair can be zeroed.
        /// </summary>
        OmniDirection LimitVelocity(ref Vector3 dir)
        {
            OmniDirection limitations = new OmniDirection(1, 1, 1, 1, 1, 1);

            if (rb == null)
            {
                return limitations;
            }

            var v = transform.InverseTransformDirection(rb.velocity);

            if (v.z > currSpeedLimit.forward)
            {
                limitations.forward = 0;
            }
            else if (v.z < -currSpeedLimit.backward)
            {
                limitations.backward = 0;
            }

            if (v.x > currSpeedLimit.right)
            {
                limitations.right = 0;
            }
            else if (v.x < -currSpeedLimit.left)
            {
                limitations.left = 0;
            }

            if (v.y > currSpeedLimit.up)
            {
                limitations.up = 0;
            }
            else if (v.y < -currSpeedLimit.down)
            {
                limitations.down = 0;
            }

            rb.velocity = transform.TransformDirection(v);

            dir.Normalize();

            return limitations;
        }

        /// <summary>
        /// Stores the rotation hyperdrive holds; it does not change the hyperdrive flag.
        /// </summary>
        public void ToggleHyperdrive()
        {
            hdStartRot = rb.rotation;
        }

        void FixedUpdate()
        {
            if (hyperdrive)
            {
                float hds = (float)Math.HDS;

                // Above the cap, speed is clamped to it and spin is stopped; below it, forward
                // force is added, so speed climbs to the cap and stays there.
                if (rb.velocity.magnitude > hds * 0.001f)
                {
                    rb.velocity = rb.velocity.normalized * hds * 0.001f;
                    rb.angularVelocity = Vector3.zero;
                }
                else
                {
                    rb.AddRelativeForce(new Vector3(0, 0, 1) * hds * 0.005f * rb.mass * Time.fixedDeltaTime);
                }

                // The rotation is set back every physics step, so the ship cannot turn in
                // hyperdrive.
                rb.MoveRotation(hdStartRot);
            }
            else
            {
                if (!useCustomSpeedLimit)
                {
                    // Speed beyond 110% of the forward limit, in any direction, is bled off at a
                    // third of the speed per second, capped per step. Example: speed 100 and step
                    // 0.02 remove 0.66 per step unless the cap is lower.
                    if (rb.velocity.magnitude > ship.maxSpeed.forward * 1.1f)
                    {
                        rb.velocity -= rb.velocity.normalized * Mathf.Clamp(rb.velocity.magnitude * Time.fixedDeltaTime * 0.33f, 0, (float)Math.HDS * 0.1f * Time.fixedDeltaTime);
                    }
                }
                else
                {
                    if (rb.velocity.magnitude > customSpeedLimit.forward * 1.1f)
                    {
                        rb.velocity -= rb.velocity.normalized * Mathf.Clamp(rb.velocity.magnitude * Time.fixedDeltaTime * 0.33f, 0, (float)Math.HDS * 0.1f * Time.fixedDeltaTime);
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies each of the six ship limits by customSpeedLimitModifier: forward 40 with 0.5
        /// gives 20. Without a behaviour it does nothing, and without a ship it keeps the old
        /// values.
        /// </summary>
        public void CalcCustomSpeedLimit()
        {
            if (behaviour != null)
            {
                float spdMod = behaviour.customSpeedLimitModifier;

                if (customSpeedLimit == null)
                {
                    customSpeedLimit = new OmniDirection();
                }

                if (ship == null)
                {
                    return;
                }

                customSpeedLimit.forward = ship.maxSpeed.forward * spdMod;
                customSpeedLimit.backward = ship.maxSpeed.backward * spdMod;
                customSpeedLimit.left = ship.maxSpeed.left * spdMod;
                customSpeedLimit.right = ship.maxSpeed.right * spdMod;
                customSpeedLimit.down = ship.maxSpeed.down * spdMod;
                customSpeedLimit.up = ship.maxSpeed.up * spdMod;
            }
        }

        public void Thrust(Vector3 dir)
        {
            dir.Normalize();

            // Set before LimitVelocity, which reads currSpeedLimit.
            currSpeedLimit = useCustomSpeedLimit ? customSpeedLimit : ship.maxSpeed;

            OmniDirection speedLimit = LimitVelocity(ref dir);

            var localVelocity = transform.InverseTransformDirection(rb.velocity);

            Vector3 force = Vector3.zero;

            // Each axis uses the thrust of the side it points to, times that side's factor, so a
            // ship at its forward limit gets no forward force but full braking.
            if (dir.z >= 0)
            {
                force += dir.z * Vector3.forward * ship.thrust.forward * speedLimit.forward;
            }
            else
            {
                force += dir.z * Vector3.forward * ship.thrust.backward * speedLimit.backward;
            }

            if (dir.x >= 0)
            {
                force += dir.x * Vector3.right * ship.thrust.right * speedLimit.right;
            }
            else
            {
                force += dir.x * Vector3.right * ship.thrust.left * speedLimit.left;
            }

            if (dir.y >= 0)
            {
                force += dir.y * Vector3.up * ship.thrust.up * speedLimit.up;
            }
            else
            {
                force += dir.y * Vector3.up * ship.thrust.down * speedLimit.down;
            }

            // Calculate Power Consumption
            float power = Time.deltaTime * ship.thrusterPowerConsumption * force.magnitude * 0.022f;

            // At power 1 or below no force is applied and the thrusters idle. When the cost
            // exceeds what is left, the force shrinks to what remains and power drops to zero:
            // cost 0.44 with 0.22 left halves the force.
            if (behaviour.currPower > 1)
            {
                if (power > behaviour.currPower)
                {
                    force = force * (behaviour.currPower / power);
                    behaviour.currPower = 0;
                }
                else
                {
                    behaviour.currPower -= power;
                }

                // Uses Time.deltaTime, so the impulse follows the frame time of whichever loop
                // calls Thrust.
                rb.AddRelativeForce(force * Time.deltaTime, ForceMode.Impulse);
                UpdateThrusters(force * Time.deltaTime);
            }
            else
            {
                UpdateThrusters(Vector3.zero);
            }
        }

        /// <summary>
        /// In hyperdrive every thruster is zeroed and straightened, and the sound is muted.
        /// Otherwise all thrusters get the same forward component, with negative values clamped to
        /// 0.
        /// </summary>
        public void UpdateThrusters(Vector3 force)
        {
            if (hyperdrive)
            {
                foreach (ThrusterBehaviour t in behaviour.thrusters)
                {
                    t.SetThrust(0);
                    t.transform.localEulerAngles = Vector3.zero;
                }

                if (behaviour.thrusterSound != null)
                {
                    behaviour.thrusterSound.volume = 0;
                }
            }
            else
            {
                foreach (ThrusterBehaviour t in behaviour.thrusters)
                {
                    float power = force.z;

                    if (power < 0)
                    {
                        power = 0;
                    }

                    t.SetThrust(power);
                }

                if (behaviour.thrusterSound != null)
                {
                    if (hyperdrive)
                    {
                        behaviour.thrusterSound.volume = 0;
                    }
                    else
                    {
                        // Mixes a speed term with forward force over full forward thrust, clamped
                        // to 0..0.66; dividing by deltaTime undoes the deltaTime already
                        // multiplied into the force.
                        behaviour.thrusterSound.volume = Mathf.Clamp(-rb.velocity.z / customSpeedLimit.forward * 0.3f + Mathf.Abs(force.z / ship.thrust.forward / Time.deltaTime) * 0.66f, 0, 0.66f);
                    }
                }

                if (behaviour.thrusterSound != null)
                {
                    // Pitch runs from 0.6 when silent to 1.095 at volume 0.66.
                    behaviour.thrusterSound.pitch = 0.2f + 0.4f + behaviour.thrusterSound.volume * 0.75f;
                }
            }
        }

        /// <summary>
        /// x, y and z each take the turn rate of the side their sign selects. The local target is
        /// converted to world space and approached at turnAcceleration per second rather than set
        /// outright.
        /// </summary>
        public void Turn(Vector3 dir)
        {
            var rot = new Vector3(
                (dir.x >= 0 ? ship.turn.up : ship.turn.down) * dir.x * TORQUE_MOD * Time.fixedDeltaTime,
                (dir.y >= 0 ? ship.turn.right : ship.turn.left) * dir.y * TORQUE_MOD * Time.fixedDeltaTime,
                (dir.z >= 0 ? ship.turn.forward : ship.turn.backward) * dir.z * TORQUE_MOD * Time.fixedDeltaTime);

            rb.angularVelocity = Vector3.Lerp(rb.angularVelocity, transform.TransformDirection(rot), Time.fixedDeltaTime * ship.turnAcceleration);
        }

        public void AngularCompensator()
        {
            // A spin below a tiny fraction of turn.right snaps to zero. Otherwise Turn gets the
            // opposite of the current spin, capped at length 1 and converted to local axes as Turn
            // expects.
            if (rb.angularVelocity.magnitude < (1 / 200000f) * ship.turn.right)
            {
                rb.angularVelocity = Vector3.zero;
            }
            else
            {
                var inverseAngVel = -rb.angularVelocity;

                if (inverseAngVel.magnitude > 1) inverseAngVel = inverseAngVel.normalized;

                Turn(transform.InverseTransformDirection(inverseAngVel));
            }
        }

        /// <summary>
        /// On each axis with no input, sets full opposing input when the Rigidbody's world-space
        /// velocity passes 0.1 along it; on z only backward drift is countered, so forward motion
        /// is kept.
        /// </summary>
        public void KeepForward(ref Vector3 moveDir)
        {
            if (moveDir.x == 0)
            {
                if (rb.velocity.x > 0.1f)
                {
                    moveDir.x = -1;
                }

                if (rb.velocity.x < -0.1f)
                {
                    moveDir.x = 1;
                }
            }

            if (moveDir.y == 0)
            {
                if (rb.velocity.y > 0.1f)
                {
                    moveDir.y = -1;
                }

                if (rb.velocity.y < -0.1f)
                {
                    moveDir.y = 1;
                }
            }

            if (moveDir.z == 0)
            {
                if (rb.velocity.z < -0.1f)
                {
                    moveDir.z = 1;
                }
            }
        }

        /// <summary>
        /// On each idle axis, sets input opposing the local velocity, clamped to -1..1; z uses a
        /// tenth, so local z 5 gives -0.5. With no input and speed under a tenth of forward thrust
        /// per unit mass (1000 thrust, 100 mass: under 1), velocity is simply zeroed.
        /// </summary>
        public void InertiaCompensator(ref Vector3 moveDir)
        {
            if (rb == null) return;

            if (rb.velocity.magnitude < ((ship.thrust.forward / rb.mass) * 0.1f) && moveDir.magnitude == 0)
            {
                rb.velocity = Vector3.zero;
            }
            else
            {
                var local = transform.InverseTransformDirection(rb.velocity);

                if (moveDir.x == 0 && local.x != 0)
                {
                    moveDir.x = -Mathf.Clamp(local.x, -1, 1);
                }

                if (moveDir.y == 0 && local.y != 0)
                {
                    moveDir.y = -Mathf.Clamp(local.y, -1, 1);
                }

                if (moveDir.z == 0 && local.z != 0)
                {
                    moveDir.z = -Mathf.Clamp(local.z * 0.1f, -1, 1);
                }
            }
        }

        /// <summary>
        /// Input-free form: zeroes velocity under 0.2, otherwise builds the same opposing input and
        /// sends it through Thrust.
        /// </summary>
        public void InertiaCompensator()
        {
            Vector3 inv = Vector3.zero;

            if (rb == null) return;

            if (rb.velocity.magnitude < (1 / 5f) && inv.magnitude == 0)
            {
                rb.velocity = Vector3.zero;
            }
            else
            {
                var local = transform.InverseTransformDirection(rb.velocity);

                if (inv.x == 0 && local.x != 0)
                {
                    inv.x = -Mathf.Clamp(local.x, -1, 1);
                }

                if (inv.y == 0 && local.y != 0)
                {
                    inv.y = -Mathf.Clamp(local.y, -1, 1);
                }

                if (inv.z == 0 && local.z != 0)
                {
                    inv.z = -Mathf.Clamp(local.z * 0.1f, -1, 1);
                }

                Thrust(inv);
            }
        }
    }
}
