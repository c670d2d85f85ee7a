using UnityEngine;

namespace VS.Universe.Planets
{
    /// <summary>
    /// Keeps a fixed spin by resetting angular velocity every frame; needs a Rigidbody on the same
    /// object.
    /// </summary>
    public class Planet : MonoBehaviour
    {
        public Vector3 angularVelocity;
        Rigidbody rb;

        // Use this for initialization
        void Start()
        {
            rb = GetComponent<Rigidbody>();

        }

        // Update is called once per frame
        void Update()
        {
            rb.angularVelocity = angularVelocity;
        }
    }
}
