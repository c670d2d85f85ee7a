/*
 * Speed of light C in m/s, HDS at 5% of C, and a metres-to-light-years conversion.
 */
using UnityEngine;

namespace VS.VSMath
{
    public class Math
    {
        public static double C = 299792458.0, HDS = 299792458.0 * 0.05;
        public static float MetresToLightYear(float metres)
        {
            return metres * 1.057008f * Mathf.Pow(10, -16);
        }
    }
}
