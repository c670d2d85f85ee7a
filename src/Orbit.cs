using UnityEngine;

public class Orbit : MonoBehaviour
{
    public Transform around;
    float dist;

    public Vector3 direction = Vector3.right;

    // Use this for initialization
    void Start()
    {
        // The distance is read once; after that a shorter radius gives a faster orbit, e.g. 100
        // units gives 40 degrees per second.
        dist = Vector3.Distance(transform.position, around.position);
    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(around.position, direction, (4000 / dist) * Time.deltaTime);
        transform.Rotate(transform.up, 2 * Time.deltaTime, Space.Self);
    }
}
