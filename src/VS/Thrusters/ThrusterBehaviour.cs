/*
 * Sizes a thruster's exhaust and heat particles from a smoothed thrust value that
 * ShipMotor.UpdateThrusters sets. A forward-speed term relative to the motor's custom forward
 * limit is added to the exhaust size. With no motor assigned, it takes the one on its parent.
 */
using UnityEngine;
using VS.Ships;

namespace VS.Thrusters
{
    public class ThrusterBehaviour : MonoBehaviour
    {
        public ParticleSystem exhaustParticles;
        public ParticleSystem heatParticles;
        public ShipMotor motor;

        float thrust;

        float visibleThrust;

        public Vector3 direction = Vector3.forward;
        public bool powered = true;

        // Use this for initialization
        void Start()
        {
            if (motor == null)
            {
                motor = transform.parent.GetComponent<ShipMotor>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Eases toward the set thrust at a rate of 12 per second, so changes show gradually.
            visibleThrust = Mathf.Lerp(visibleThrust, thrust, Time.deltaTime * 12f);

            // The speed term is capped at 0.06 and ignores reverse motion.
            exhaustParticles.startSize = visibleThrust * 0.0075f + Mathf.Clamp(motor.rb.transform.InverseTransformDirection(motor.rb.velocity).z / motor.customSpeedLimit.forward, 0, 0.06f);

            heatParticles.startSize = (powered ? 0.02f : 0f) + visibleThrust * 0.004f;
        }

        public void SetThrust(float thrust)
        {
            this.thrust = thrust;
        }
    }
}
