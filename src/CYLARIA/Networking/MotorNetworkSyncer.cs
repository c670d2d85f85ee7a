/*
 * Keeps a ship's position, rotation and velocities in step across a UNet session. Positions travel
 * relative to UniverseTranslator.inst's transform, and each side adds its own translator position
 * back. A client with authority sends its state to the server through CmdSync every syncTimeout
 * seconds. The server sends its state to clients through OnSerialize, read back in OnDeserialize.
 * Each instance without authority eases toward the synced values in Update. The motor field must
 * be assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VS.Ships;
using UnityEngine.Networking;
using VS.Universe;

namespace VS.Networking {
    [RequireComponent(typeof(ShipMotor))]
    public class MotorNetworkSyncer : NetworkBehaviour {
        public float syncTimeout = 0.05f;
        public ShipMotor motor;
        public Vector3 syncedPosition;
        public Quaternion syncedRotation;
        public Vector3 syncedVelocity;
        public Vector3 syncedAngularVelocity;

        void Start() {
            if (!isServer && hasAuthority) {
                StartCoroutine(NetworkSyncCaller());
            }
            // Seeding from the current state keeps Update from easing the ship toward the origin
            // before the first synced values arrive.
            syncedPosition = transform.position - UniverseTranslator.inst.transform.position;
            syncedRotation = transform.rotation;
            syncedVelocity = motor.rb.velocity;
            syncedAngularVelocity = motor.rb.angularVelocity;
        }

        void Update() {
            if (hasAuthority) { return; }
            // The factor is Time.deltaTime / syncTimeout: at 60 fps that is about 0.0167/0.05 =
            // 0.33, so a third of the gap closes each frame. Lerp clamps the factor to 1, so a
            // frame longer than syncTimeout snaps straight to the target.
            transform.position = Vector3.Lerp(transform.position, syncedPosition + UniverseTranslator.inst.transform.position, Time.deltaTime / syncTimeout);
            transform.rotation = Quaternion.Lerp(transform.rotation, syncedRotation, Time.deltaTime/ syncTimeout);
            motor.rb.velocity = Vector3.Lerp(motor.rb.velocity, syncedVelocity, Time.deltaTime / syncTimeout);
            motor.rb.angularVelocity = Vector3.Lerp(motor.rb.angularVelocity, syncedAngularVelocity, Time.deltaTime / syncTimeout);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState) {
            if (motor.rb != null) {
                base.OnDeserialize(reader, initialState);
                // The read order must match the write order in OnSerialize: position, rotation,
                // velocity, angular velocity. The owner reads them too, so the stream stays in step
                // (its Update does not use them).
                syncedPosition = reader.ReadVector3();
                syncedRotation = reader.ReadQuaternion();
                syncedVelocity = reader.ReadVector3();
                syncedAngularVelocity = reader.ReadVector3();
            }
        }

        public override bool OnSerialize(NetworkWriter writer, bool initialState) {
            if (motor.rb != null) {
                base.OnSerialize(writer, initialState);
                writer.Write(transform.position - UniverseTranslator.inst.transform.position);
                writer.Write(transform.rotation);
                writer.Write(motor.rb.velocity);
                writer.Write(motor.rb.angularVelocity);
            }
            
            return true;
        }

        IEnumerator NetworkSyncCaller() {
            while (true) {
                if (motor.rb != null) {
                    CmdSync((transform.position - UniverseTranslator.inst.transform.position), transform.rotation, motor.rb.velocity, motor.rb.angularVelocity);
                }
                yield return new WaitForSeconds(syncTimeout);
            }
        }


        [Command]
        void CmdSync(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity) {
            // Runs on the server. There the ship has no authority, so its Update eases toward
            // these values, and OnSerialize passes the resulting transform on to the other
            // clients.
            syncedPosition = position;
            syncedRotation = rotation;
            syncedVelocity = velocity;
            syncedAngularVelocity = angularVelocity;
        }
    }
}
