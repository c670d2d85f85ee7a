using System;
using System.Collections.Generic;
using UnityEngine;
using VS.Assets;
using VS.Ships;

namespace VS.Weapons
{
    [Serializable]
    [@VSAsset]
    public class WeaponMount : ComponentMount
    {
        public Weapon MountedWeapon
        {
            get
            {
                return this.mountedComponent as Weapon;
            }
            set
            {
                // IsAssignableFrom on the value's type accepts Weapon itself but not its
                // subclasses. The UI update runs whether or not the value was accepted.
                if (this.IsComponentAllowed(value) && value.GetType().IsAssignableFrom(typeof(Weapon)))
                    this.mountedComponent = value;
                this.AddWeaponToLocalShipUI(value);
            }
        }

        public WeaponMount()
        {
        }

        /// <summary>
        /// Ignores the argument, so a mount always ends up with no parent.
        /// </summary>
        public override void SetParent(ShipComponent component)
        {
            this.parent = null;
        }

        protected void AddWeaponToLocalShipUI(Weapon weapon)
        {
            // Only the local player's ship gets trackers, and a null weapon adds nothing.
            if (this.ship != Player.local.shipBehaviour || weapon == null)
                return;
            if (this.mountedComponent != null)
            {
                this.children.Remove(this.mountedComponent);
                PlayerShipUI.local.RemoveWeaponTracker(this.MountedWeapon);
            }
            if (PlayerShipUI.local == null)
                return;
            PlayerShipUI.local.AddWeaponTracker(weapon, this.ship.mounts.Find(m => m.spot == this.mountSpot));
            PlayerShipUI.local.OrganizeWeapons();
        }

        public Weapon GetWeapon()
        {
            return this.mountedComponent as Weapon;
        }

        public override bool AddChild(ShipComponent newChild)
        {
            // The UI update runs before base.AddChild and regardless of its result.
            if (this.IsComponentAllowed(newChild) && newChild.GetType().IsAssignableFrom(typeof(Weapon)))
                this.AddWeaponToLocalShipUI(newChild as Weapon);
            return base.AddChild(newChild);
        }

        public override bool RemoveChild(ShipComponent child)
        {
            bool flag = base.RemoveChild(child);
            if (child.GetType().IsAssignableFrom(typeof(Weapon)))
                this.AddWeaponToLocalShipUI(null);
            return flag;
        }

        private void OnEnable()
        {
        }
    }
}
