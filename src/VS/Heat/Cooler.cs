/*
 * Once initialised on a ship, runs a coroutine that lowers its parent's heat at rate units per
 * second while the ship exists, paying ship power of one over powerEffeciency per unit cooled and
 * stopping at zero.
 */
using System.Collections;
using UnityEngine;
using VS.Assets;

namespace VS.Heat {
    [System.Serializable][@VSAsset]
    public class Cooler : ShipHeatedComponent {
        public float rate = 1;
        public float powerEffeciency = 5;

        private void OnEnable() {
            base.OnEnable();
        }

        public IEnumerator Updater() {
            float time = Time.time;
            // time is reset after every frame, so dt is the time since the previous pass, cooled
            // or not.
            while (ship != null) {
                yield return new WaitForEndOfFrame();
                HeatData target = (parent as ShipHeatedComponent).heat;
                if (target.curr > target.min && target.CanBeCooled()) {
                    float dt = Time.time - time;
                    float amnt = -rate * dt;
                    // Power is paid before cooling; with rate 1, powerEffeciency 5 and dt 0.5, 0.1
                    // power cools 0.5, and heat of 0.3 drops to zero instead of below it.
                    if (target.curr >= target.min && ship.UsePower(rate * dt * (1 / powerEffeciency))) {
                        if (target.curr < -amnt)
                            target.Add(-target.curr);
                        else
                            target.Add(amnt);
                    }
                }
                time = Time.time;
            }
        }

        public override void Init(Ships.ShipBehaviour ship, ShipComponent parent) {
            base.Init(ship, parent);
            ship.StartCoroutine(Updater());
        }

        public override void Init(Ships.ShipBehaviour ship, HeatData data) {
            base.Init(ship, data);
            if (ship != null)
                ship.StartCoroutine(Updater());
        }
    }
}
