/*
 * Holds a ship shield's settings as a heated component. Either Init overload runs the base
 * initialisation, adds a ShieldBehaviour to the ship's GameObject and hands it this shield.
 * ShieldLinkDamageBehaviour is attached to the spawned shield object and points back to the ship
 * and its ShieldBehaviour.
 */
using UnityEngine;
using VS.Ships;
using VS.Heat;

namespace VS.Shields
{
	[VS.Assets.@VSAsset]
	[System.Serializable]
	public class Shield : ShipHeatedComponent
	{
		/// <summary>
		/// Seconds the shield stays down after depletion. repairStartAmount is the fraction of
		/// amount the shield comes back with.
		/// </summary>
		public float repairTimeout = 5;
		public float repairStartAmount = 0.1f;

		public float amount;
		public float regen;
		public float energyDrain;
		public float maxSize;
		public GameObject shieldPrefab;

		protected ShieldBehaviour shieldBehaviour;
		public ShieldBehaviour ShieldBehaviour {
			get {
				return this.shieldBehaviour;
			}
		}

		void OnEnable()
		{
		}
        public override void Init(ShipBehaviour ship, HeatData data)
        {
            Debug.Log("INIT SHIELD!");

            base.Init(ship,data);

            shieldBehaviour = ship.gameObject.AddComponent<ShieldBehaviour>();
            shieldBehaviour.Init(this);
        }
        public override void Init(ShipBehaviour ship, ShipComponent parent)
        {
            base.Init(ship, parent);

            shieldBehaviour = ship.gameObject.AddComponent<ShieldBehaviour>();
            shieldBehaviour.Init(this);
        }
	}

	// To handle damage
	public class ShieldLinkDamageBehaviour : MonoBehaviour
	{
		public ShipBehaviour ship;
		public ShieldBehaviour shieldBehaviour;
	}
}
