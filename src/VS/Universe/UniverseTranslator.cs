/*
 * Keeps the camera near the world origin by shifting the universe. Once the main camera is farther
 * than chunkSize from the origin, this object is moved by minus the player ship's position, the
 * camera is moved back by the same amount and the ship is reset to the origin. Start publishes the
 * instance through inst.
 */
using UnityEngine;
using VS;

namespace VS.Universe
{
    public class UniverseTranslator : MonoBehaviour
    {
        public static UniverseTranslator inst;
        public float chunkSize = 1000;

        // Use this for initialization
        void Start()
        {
            inst = this;
        }

        void OnDestroy()
        {
            Debug.Log("DESTROY UNIVERSETRANS!");
        }
        // Update is called once per frame
        void Update()
        {
            if (Camera.main == null) return;

            if (Camera.main.transform.position.magnitude > chunkSize)
            {
                Debug.Log("Universe has to move!");
                Vector3 offset = Player.local.ship.transform.position;

                transform.Translate(-offset);

                Camera.main.transform.position -= Player.local.ship.transform.position;
                Player.local.ship.transform.position = Vector3.zero;
            }
        }
    }
}
