/*
 * A base window that lists a ship's equipment as item slots through equipmentList.
 * RebuildInventory clears the list and shows either the whole ship (inventory, each weapon mount,
 * each component mount) or the item stacks of a selected Inventory. Setting CurrentParentComponent
 * rebuilds at once, and ShowShipInventory returns to the whole-ship view. Subclasses override
 * AddItemSlot and RebuildInventory to add their own handling.
 */
using UnityEngine;
using VS.Ships;
using VS.Weapons;
using VS.Networking;

namespace VS.UI.Windows
{
	public class ShipEquipmentUI : VSWindowTab
	{

		protected ShipBehaviour ship;

		public VSEquipmentList equipmentList;

		protected ShipComponent currentParentComponent;
		public ShipComponent CurrentParentComponent
		{
			get { return currentParentComponent; }
			// Every assignment rebuilds, even one of the same value.
			set { currentParentComponent = value; RebuildInventory(); }
		}

		void Start()
		{
			Initialize();
		}

		// Update is called once per frame
		void Update()
		{

		}

		public virtual ItemSlotUI AddItemSlot ( ShipComponent component, Transform target, uint amount )
		{
			return equipmentList.AddItemSlot( component, target, amount );
		}

		public virtual void RebuildInventory ()
		{
			// Without a ship the old list is kept as is.
			if ( ship == null ) return;
			equipmentList.Clear();

			// Display the entire player ship, including component slots
			if ( currentParentComponent == null )
			{
				AddItemSlot( ship.inventory, null, 1 );

				for (int i=0; i<ship.ship.weaponMounts.Count; i++)
				{
					WeaponMount m = ship.ship.weaponMounts[i];
					// A mounted weapon replaces its empty mount. It is placed at the mount spot
					// with the same index, so the two mount lists must line up.
					if ( m.MountedWeapon != null ) AddItemSlot( m.MountedWeapon, ship.mounts[i].spot, 1 );
					else AddItemSlot( m, ship.mounts[i].spot, 1 );
				}

				for (int i = 0; i<ship.ship.mounts.Count; i++)
				{
					ComponentMount cm = ship.ship.mounts[i];
					// A component mount is pinned to its own mount spot.
					if ( cm.MountedComponent != null ) AddItemSlot( cm.MountedComponent, cm.mountSpot, 1 );
					else AddItemSlot( cm, cm.mountSpot, 1 );
				}
			}
			// Display the contents of the selected component (includes ship components, but not inventory)
			else
			{
				// Inventory
				if ( currentParentComponent.GetType() == typeof(Inventory) )
				{
					// This branch runs only for the exact Inventory type; subclasses and other
					// components list no slots.
					Inventory inventory = currentParentComponent as Inventory;
					for (int j=0; j< inventory.items.Count; j++)
					{
						ItemStack stack = inventory.items[ j ];
						// Each stack becomes one slot with its amount and no 3D target.
						AddItemSlot( stack.type, null, stack.amount );
					}
				}
			}
		}

		public virtual void ShowShipInventory ( ShipBehaviour ship )
		{
			// The field is set directly so that only the rebuild below runs, not a second one from
			// the setter.
			currentParentComponent = null;
			this.ship = ship;
			RebuildInventory();
		}

	}
}
