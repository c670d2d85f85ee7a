/*
 * Heat level with bounds; any positive Add stamps the time, and cooling is allowed only after
 * coolingTimeOut (0.666 s) has passed since the last increase.
 */
using UnityEngine;

namespace VS.Heat {
    [System.Serializable]
    public class HeatData {
        public static float coolingTimeOut = 0.666f;
        public float curr;
        public float min;
        public float max = 3500;
        public float lastIncreasedTime;
        public void Add(float amnt) {
            if (amnt > 0)
                lastIncreasedTime = Time.time;
            curr += amnt;
        }
        public bool CanBeCooled() {
            return Time.time > lastIncreasedTime + coolingTimeOut;
        }
    }
}
