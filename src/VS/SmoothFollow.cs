/*
 * Runs a chase camera that follows one ship from behind, the alternative to RTSCamera on the same
 * object. SetTarget must be called first, since it stores the target's Rigidbody and the camera
 * offset. Update places the camera at the target plus the offset and a lag based on velocity,
 * while FixedUpdate smooths that velocity and the rotation. Update also emits space dust ahead of
 * a moving ship, switches back to RTSCamera on Shift+C and makes a left-clicked ship a UI target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace VS
{

    public class SmoothFollow : NetworkBehaviour
    {

        float rotLerpSpeed = 3f;
        float rotLerpSpeedMod = 1f;

        public float snapDistance = 2f;

        public Transform target;
        public Vector3 offset;
        public Vector3 velocity;

        public float zoomFactor;
        public float minZoomFactor;
        public float maxZoomFactor;

        public ParticleSystem spaceDustParticleSystem;

        Rigidbody rb;

        Vector3 lastVel;

        public bool standStill = false;

        public static SmoothFollow inst;

        void Awake()
        {
            inst = this;
        }

        public void SetTarget(Transform t)
        {
            target = t;

            rb = target.GetComponent<Rigidbody>();

            // The offset comes from the local player's ship data, not from t; zoomFactor is reset
            // to 1.
            offset = Player.local.shipData.camOffset;
            zoomFactor = 1f;
        }

        void Update()
        {
            if(Input.GetKeyDown(KeyCode.F5))
            {
                standStill = !standStill;
            }
            if (target != null)
            {
                if (!standStill)
                {
                    transform.position = target.position;

                    // The smoothed velocity becomes a lag opposite to motion in the camera's own
                    // axes, capped at twice the offset length: offset length 5 and lastVel 300
                    // give 15, capped to 10.
                    Vector3 offsetSum = transform.InverseTransformDirection(-lastVel * 0.05f);
                    float maxDist = offset.magnitude * 2f;
                    if (offsetSum.magnitude > maxDist) // clamp
                    {
                        offsetSum = offsetSum.normalized * maxDist;
                    }
                    transform.Translate(offset * zoomFactor + offsetSum);
                }
                else
                {
                    // standStill keeps the position and only turns toward the target.
                    transform.LookAt(target);
                }
            }

            if (rb != null)
            {
                if (rb.velocity.magnitude > 1f)
                {
                    spaceDustParticleSystem.transform.position = target.position + rb.velocity.normalized * 10f;
                    spaceDustParticleSystem.transform.rotation = Quaternion.LookRotation(rb.velocity);

                    // The int cast truncates a value clamped to 1.2, so at most one particle per
                    // frame; size grows with the square root of speed and reaches its 0.05 cap at
                    // speed 25.
                    float emitCount = Mathf.Clamp(Random.value * Time.deltaTime * rb.velocity.magnitude * 22f, 0f, 1.2f);
                    spaceDustParticleSystem.Emit((int)emitCount);
                    spaceDustParticleSystem.startSize = Mathf.Clamp(Mathf.Pow(rb.velocity.magnitude, .5f) * .01f, 0f, .05f);
                }
            }

            // Switch between RTS and Racing camera
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C))
            {
                RTSCamera rtscam = GetComponent<RTSCamera>();
                rtscam.enabled = true;
                rtscam.Init();
                this.enabled = false; // disable the racingcam script
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                VS.Ships.ShipSelectionDialog.inst.ToggleShow();
            }
            if (Input.GetMouseButtonDown(0)) // left mouse button down
            {
                int clickableLayer = 1 << LayerMask.NameToLayer("Clickable");
                RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100f, clickableLayer);
                foreach (RaycastHit hit in hits)
                {
                    // found a ship
                    VS.Ships.ShipBehaviour sb = VS.Weapons.ProjectileBehaviour.GetOwningShip(hit.transform).GetComponent<VS.Ships.ShipBehaviour>();
                    if (sb != null)
                    {
                        VS.Ships.PlayerShipUI.local.SetTarget(sb.transform, !Input.GetKey(KeyCode.LeftShift));
                        break;
                    }
                }
            }
        }

        void FixedUpdate()
        {
            // Clamped here, so zoom limits apply from the next Update after SetTarget.
            zoomFactor = Mathf.Clamp(zoomFactor, minZoomFactor, maxZoomFactor);
            if (target != null && !standStill)
            {
                // Inside FixedUpdate Time.deltaTime returns the fixed step, so these rates are per
                // second of physics time.
                lastVel = Vector3.Lerp(lastVel, rb.velocity, Time.deltaTime * 5f);
                transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, Time.deltaTime * rotLerpSpeed);
            }
        }
    }

}
