/*
 * Weapon ship component holding stats such as rate of fire, damage, spread and per-shot power and
 * heat costs. Children attached to it are passed on to its mount, and each update cools a heated
 * parent. GetDamageMod is a static table of multipliers keyed by weapon class and target ship
 * class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VS.Assets;
using VS.Ships;

namespace VS.Weapons
{
    [Serializable]
    [@VSAsset]
    public class Weapon : ShipComponent
    {
        public WeaponClass classification;

        public Projectile projectile;

        public float rateOfFire;

        public int level;

        public float damage;

        public float spread;

        public List<Ammo> ammoUsed;

        public float powerConsumptionPerShot = 10f;

        public float heatGenerationPerShot = 10f;

        public Weapon()
        {
        }

        private void OnEnable()
        {
            base.OnEnable();
        }

        public override bool AddChild(ShipComponent newChild)
        {
            // Children are not kept on the weapon. They go to the parent, which must be exactly a
            // WeaponMount (a subclass is rejected), and the parent's result is returned.
            if (newChild == null || this.parent == null)
                return false;
            if (this.parent.GetType() != typeof(WeaponMount))
                return false;
            return this.parent.AddChild(newChild);
        }

        public override void _Update(float time)
        {
            base._Update(time);
            // Only a parent that is a ShipHeatedComponent is cooled; any other parent, or none,
            // leaves heat alone.
            ShipHeatedComponent parent = this.parent as ShipHeatedComponent;
            if (parent == null)
                return;
            // Heat drops by 4 per unit of time, but the zero clamp runs only when heat is already
            // at or below 0. Heat 1 with time 0.5 reaches -1 and is reset to 0 on the next update.
            if (parent.heat.curr > 0f)
            {
                parent.heat.curr -= 4f * time;
            }
            else
                parent.heat.curr = 0f;
        }

        public override int GetTypeIdentifier()
        {
            // The integer value of the classification enum serves as the type identifier.
            return (int)this.classification;
        }

        public static float GetDamageMod(WeaponClass weaponClass, ShipClass targetShipClass)
        {
            // Guns always get 1, and any pair not listed below also falls through to 1.
            if (weaponClass != WeaponClass.Gun)
            {
                if (weaponClass != WeaponClass.Missile)
                {
                    if (weaponClass == WeaponClass.Torpedo)
                    {
                        // Torpedo multipliers run from 2 on light frigates to 3 on both destroyer
                        // classes and capitals; unlisted classes such as corvettes get 1.
                        switch (targetShipClass)
                        {
                            case ShipClass.LIGHT_FRIGATE:
                                return 2f;
                            case ShipClass.HEAVY_FRIGATE:
                                return 2.5f;
                            case ShipClass.LIGHT_DESTROYER:
                                return 3f;
                            case ShipClass.HEAVY_DESTROYER:
                                return 3f;
                            case ShipClass.CAPITAL:
                                return 3f;
                        }
                    }
                }
                else
                {
                    // Missile multipliers peak at 2 on heavy corvettes and light frigates and drop
                    // to 1.25 on light destroyers; heavy destroyers and capitals get 1.
                    switch (targetShipClass)
                    {
                        case ShipClass.LIGHT_CORVETTE:
                            return 1.5f;
                        case ShipClass.HEAVY_CORVETTE:
                            return 2f;
                        case ShipClass.LIGHT_FRIGATE:
                            return 2f;
                        case ShipClass.HEAVY_FRIGATE:
                            return 1.5f;
                        case ShipClass.LIGHT_DESTROYER:
                            return 1.25f;
                    }
                }
            }
            return 1f;
        }
    }
}
