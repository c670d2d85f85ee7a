/*
 * Shows the local player's hyperdrive charge on this object's Text while charging and hides it
 * otherwise; a charge of 0.5 shows as 050%.
 */
using UnityEngine;
using UnityEngine.UI;
using VS.Ships;

namespace VS {
    public class HyperdriveText : MonoBehaviour {
        Text t;
        void Start() {
            t = GetComponent<Text>();
        }
        void Update() {
            if (Player.local != null && Player.local.ship != null) {
                t.enabled = Player.local.shipBehaviour.chargingHyperdrive;
                if (Player.local.shipBehaviour.chargingHyperdrive)
                    t.text = string.Format("Hyperdrive - {0:000.}%", Player.local.shipBehaviour.hyperdriveCharge * 100);
            }
        }
    }
}
