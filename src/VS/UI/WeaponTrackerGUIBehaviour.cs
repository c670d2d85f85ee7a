/*
 * Updates one weapon's HUD each frame with the cooldown fill, the heat fill and the ammo count,
 * and removes itself once its ship behaviour is gone.
 */
using UnityEngine;
using UnityEngine.UI;

using VS;
using VS.Weapons;
using VS.Ships;
using VS.Heat;

namespace VS.UI {

    public class WeaponTrackerGUIBehaviour : MonoBehaviour {
        public WeaponMountShipData weaponInst;
        public Weapon data;
        public RectTransform timeout;
        public RectTransform heat;
        public Text weaponName;
        public Text ammo;
        public ShipBehaviour behaviour;

        HeatData heatData;

        void Update() {
            if(weaponInst == null || data == null) {
                return;
            }

            if(heatData == null) {
                heatData = ((data.Parent) as ShipHeatedComponent).heat;
            }

            // Fill is 1 - cooldown / firing period: at rateOfFire 2 the period is 0.5 s, so a
            // cooldown of 0.25 shows half full.
            timeout.anchorMax = new Vector2(Mathf.Clamp01(1.0f - weaponInst.cooldown / (1.0f / data.rateOfFire)), timeout.anchorMax.y);
            
            // Heat maps min..max onto 0..1, so 25 within 0..100 fills a quarter.
            heat.anchorMax = new Vector2(Mathf.Clamp01((heatData.curr - heatData.min) / (heatData.max - heatData.min)), heat.anchorMax.y);

            if(behaviour != null) {
                ammo.text = behaviour.inventory.GetAmount<Ammo>(data.ammoUsed).ToString();
            } else {
                Destroy(gameObject);
            }
        }

    }

}
