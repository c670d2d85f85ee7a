/*
 * Flies a ship straight ahead: Start caches the motor and turns on its custom speed limit, then
 * Update thrusts forward every frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using VS.Ships;

namespace VS.AI.Ships {
    public class FlyTestAI : NetworkBehaviour {
        protected ShipBehaviour behaviour = null;
        protected ShipMotor motor = null;

        void Start() {
            behaviour = GetComponent<ShipBehaviour>();
            motor = GetComponent<ShipMotor>();
            motor.useCustomSpeedLimit = true;
        }
        void Update() {
            motor.Thrust(Vector3.forward);
        }


        /// UNET ///
        
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
            // Never reporting a dirty state means this component writes no network data.
            bool isDirty = false;

            return isDirty;
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState) {
        }

        void UNetVersion() { }
    }
}
