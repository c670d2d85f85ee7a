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
                // subclasses. The UI update runs whether or not the value was accepted, before it
                // is mounted, so that it drops the weapon mounted until now.
                this.AddWeaponToLocalShipUI(value);
                if (this.IsComponentAllowed(value) && value.GetType().IsAssignableFrom(typeof(Weapon)))
                    this.mountedComponent = value;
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
                if (PlayerShipUI.local != null)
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
            bool removed = base.RemoveChild(child);
            // The removed weapon's HUD row for this mount goes; the row that a move to another
            // mount has already given it stays.
            if (child.GetType().IsAssignableFrom(typeof(Weapon)) && this.ship == Player.local.shipBehaviour && PlayerShipUI.local != null)
            {
                var mountData = this.ship.mounts.Find(m => m.spot == this.mountSpot);
                foreach (var row in PlayerShipUI.local.weaponTrackers.FindAll(w => w.data == child && w.weaponInst == mountData))
                {
                    PlayerShipUI.local.weaponTrackers.Remove(row);
                    DestroyImmediate(row.gameObject);
                }
                PlayerShipUI.local.OrganizeWeapons();
            }
            return removed;
        }

        private void OnEnable()
        {
            // Unity invokes only the most derived OnEnable, so base setup runs only through this
            // call.
            base.OnEnable();
        }
    }
}
