using UnityEngine;

public class Sun : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Turns the sun to face the main camera every physics step.
        transform.LookAt(Camera.main.transform);
    }
}
