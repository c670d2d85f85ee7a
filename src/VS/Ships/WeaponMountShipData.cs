/*
 * Serializable weapon mount state per ship: spot, cooldown, components, ammo count and its own new
 * HeatData.
 */
using UnityEngine;
using VS.Ships;
using VS.Weapons;
using VS.Heat;
using System;
using VS.Utility;

namespace VS.Ships
{
	[Serializable]
	public class WeaponMountShipData
	{
		public Transform spot;
		public float cooldown;
		public ShipComponent[] components;
		public uint currAmmo;
		public HeatData heat = new HeatData();
	}
}
