/*
 * Shop version of the item slot: it shows a store entry's price and remaining stock instead of a
 * held amount, and it returns its own context menu. The weight shown is the component's mass times
 * the quantity bought, converted to kilograms.
 */
using UnityEngine;
using UnityEngine.UI;
using VS.Utility;
using VS.Economy.Shops;
using VS.Metrics;

namespace VS.UI
{
	public class ItemShopSlotUI : ItemSlotUI 
	{
		public ShopData.Entry entry;
		public Text priceText;

		public ContextMenuData contextMenu;

		void Start()
		{
			Initialize();
		}

		protected override void UpdateComponent()
		{
			icon.enabled = component.icon != null;
			icon.sprite = component.icon;
			nameText.text = component.name.Replace("(Clone)", string.Empty);
			MassUnitConversion conversion = Mass.GetMassUnitConversion(MassUnit.Kilogram);
			weightText.text = string.Format("{0:0.0} {1}", component.mass * (float)entry.quantityBought * conversion.modFromVSMass, conversion.symbol);
			parentNameText.text = component.Parent == null ? string.Empty : component.Parent.name.Replace("(Clone)", string.Empty);
			priceText.text = entry.cost.ToString();
		}

		protected override void UpdateQuantityText()
		{
			// Stock of one or less, or exactly int.MaxValue, shows no count.
			if (entry.quantityLeft <= 1 || entry.quantityLeft == int.MaxValue)
			{
				quantityText.text = string.Empty;
			}
			else
			{
				quantityText.text = entry.quantityLeft.ToString() + "x";
			}

		}

		/// <summary>
		/// Left empty, so selecting a shop slot does not write component info.
		/// </summary>
		protected override void ShowInfo()
		{
		}

		protected override ContextMenuData GetContextMenu()
		{
			return contextMenu;
		}
	}
}
