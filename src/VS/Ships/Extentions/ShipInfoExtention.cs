/*
 * Extension methods on ShipBehaviour. GetTotalDPS sums damage times rate of fire over the weapon
 * mounts that hold a weapon. GetMass recalculates the Rigidbody mass and then reads it.
 */
using UnityEngine;

namespace VS.Ships.Extentions {
	public static class ShipInfoExtention
	{
		public static float GetTotalDPS(this ShipBehaviour ship){
			float totalDPS = 0;
			for(int i=0; i<ship.ship.weaponMounts.Count; i++){
				VS.Weapons.Weapon weapon = ship.ship.weaponMounts[i].GetWeapon();
				if(weapon != null){
					totalDPS += weapon.damage * weapon.rateOfFire;
				}
			}

			return totalDPS;
		}

		public static float GetMass(this ShipBehaviour ship){
			Rigidbody rigidbody = ship.GetComponent<Rigidbody>();
			ship.CalculateMass(rigidbody);
			return rigidbody.mass;
		}
	}
}
