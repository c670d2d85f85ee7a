/*
 * Drives a turret through a set of rotators, each turning one transform about its local axis,
 * clamping the angle and writing it back as local Euler angles. Rotate(axis, angle) passes the
 * angle only to rotators whose axis is parallel or antiparallel to the given one. Update feeds the
 * three axes from autoRot each frame. Start must run Init first, so the tracked angles begin at
 * the transform's current pose.
 */
using UnityEngine;

public class TurretBehaviour : MonoBehaviour
{
    [System.Serializable]
    public class Rotator
    {
        public Vector3 axis;
        public Vector3 axisToRotate;
        public Transform transform;

        /// <summary>
        /// When both are zero, Rotate applies no clamp.
        /// </summary>
        public float minAngle, maxAngle;

        /// <summary>
        /// Tracked angles, kept unwrapped so clamping works across zero; Rotate writes them to the
        /// transform.
        /// </summary>
        public Vector3 rot;

        public void Init()
        {
            rot = transform.localEulerAngles;
            // Euler angles read as 0..360, so an angle just below 0 (-5 reads 355) is taken back
            // below 0 where that puts it within the clamp range.
            if (rot.x > maxAngle && rot.x - 360 >= minAngle) rot.x -= 360;
            if (rot.y > maxAngle && rot.y - 360 >= minAngle) rot.y -= 360;
            if (rot.z > maxAngle && rot.z - 360 >= minAngle) rot.z -= 360;
        }

        public void Rotate(float angle)
        {
            // axisToRotate also scales the step: (0,2,0) turns y twice as fast as the angle given.
            rot += axisToRotate * angle;

            if (minAngle != 0 || maxAngle != 0)
            {
                if (axisToRotate.x != 0)
                {
                    rot.x = Mathf.Clamp(rot.x, minAngle, maxAngle);
                }

                if (axisToRotate.y != 0)
                {
                    rot.y = Mathf.Clamp(rot.y, minAngle, maxAngle);
                }

                if (axisToRotate.z != 0)
                {
                    rot.z = Mathf.Clamp(rot.z, minAngle, maxAngle);
                }
            }

            // Takes off one full turn past ±360, keeping values near -360..360.
            if (rot.x < -360)
            {
                rot.x += 360;
            }
            if (rot.y < -360)
            {
                rot.y += 360;
            }
            if (rot.z < -360)
            {
                rot.z += 360;
            }

            if (rot.x > 360)
            {
                rot.x -= 360;
            }
            if (rot.y > 360)
            {
                rot.y -= 360;
            }
            if (rot.z > 360)
            {
                rot.z -= 360;
            }

            transform.localEulerAngles = rot;
        }
    }

    public Rotator[] rotators;

    public Vector3 autoRot;

    // Use this for initialization
    void Start()
    {
        foreach (var r in rotators)
        {
            r.Init();
        }
    }

    public void Rotate(Vector3 axis, float angle)
    {
        var normedAxis = axis.normalized;

        foreach (var r in rotators)
        {
            var alignment = Vector3.Dot(normedAxis, r.axis.normalized);

            // Only exact alignment counts, a dot product of 1 or -1, so a slightly tilted axis
            // does nothing; with -1 the angle is still applied unnegated.
            if (Mathf.Abs(alignment) == 1)
            {
                r.Rotate(angle);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The factor 60 makes autoRot degrees per frame at 60 fps: autoRot.y of 1 turns 60 degrees
        // per second.
        Rotate(Vector3.right, autoRot.x * Time.deltaTime * 60);
        Rotate(Vector3.up, autoRot.y * Time.deltaTime * 60);
        Rotate(Vector3.forward, autoRot.z * Time.deltaTime * 60);
    }
}
