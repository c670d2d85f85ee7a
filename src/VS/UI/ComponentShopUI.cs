/*
 * Shop window that lists the local ship's inventory beside a shop's entries, totals the price of
 * the selected entries and sends purchases over the network. Selecting a shop slot calls
 * UpdateTrade, which recomputes the total and decides whether trading is allowed. Trade and
 * TradeAndAutoEquip send the same message to all, differing only in the auto-equip flag.
 * NetworkTradeCallback then runs on each receiver: it charges the local player when the target is
 * their ship, and it stores or equips the components on the target ship.
 */
using UnityEngine;
using VS.Ships;
using VS.Economy.Shops;
using UnityEngine.Networking;
using VS.UI.Windows;
using VS.Utility.GameObjects;

namespace VS.UI
{
	public class ComponentShopUI : ShipEquipmentUI
    {
        //Part the displays shop items
        public VSEquipmentList shopEquipment;

        //Ideally set by the station
        public ShopData shopData;
        public UnityEngine.UI.Text priceTotal;
        public UnityEngine.UI.Button tradeButton;

        /// <summary>
        /// Set in Start, after Initialize has run; it is null until then.
        /// </summary>
        public static ComponentShopUI inst;

        //Current price
        private uint currPrice;

        private void Start()
        {
            Initialize();
            inst = this;
        }

        /// <summary>
        /// Ship inventory and shop inventory are filled independently, so either may be absent.
        /// </summary>
        protected override void OnFocus()
        {
            if (Player.local.shipBehaviour != null)
                ShowShipInventory(Player.local.shipBehaviour);
            if (shopData != null)
                ShowShopInventory();
        }

        //Displays inventory of shop
        public virtual void ShowShopInventory()
        {
            //For each entry in data inspect it
            for (int i = 0; i < shopData.entries.Count; i++)
            {
                AddShopSlot(shopData.entries[i]);
            }
        }

        //Adds a shop item slot into shop equipment
        public ItemShopSlotUI AddShopSlot(ShopData.Entry entry)
        {
            ItemShopSlotUI slot = shopEquipment.AddShopItemSlot(entry);
            // Every shop slot recalculates the total when selected.
            slot.onSelected.AddListener(UpdateTrade);
            return slot;
        }

        protected override void OnMinimize()
        {
            //Clears the insides
            equipmentList.equipmentContentContainer.ClearChildren();
            shopEquipment.equipmentContentContainer.ClearChildren();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        void Update()
        {
            ProcessInput();
        }

        void UpdateTrade()
        {
            Debug.Log("UPDATE TRADE!");
            currPrice = 0;
            foreach (ItemSlotUI s in shopEquipment.selectedEquipmentSlots)
            {
                ItemShopSlotUI sp = s as ItemShopSlotUI;
                currPrice += sp.entry.cost;
            }
            priceTotal.text = currPrice.ToString();
            // Trade stays disabled when nothing is selected, when the total exceeds the player's
            // money, or when the local player has no ship.
            tradeButton.interactable = currPrice <= Player.local.money && shopEquipment.selectedEquipmentSlots.Count > 0 && Player.local.shipBehaviour != null;
        }

        public void Trade()
        {
            //Send a message with ID to do so
            PurchuaseItemMessage message = new PurchuaseItemMessage(null, false);
            // componentIDs and amount are parallel arrays, with one index per selected slot.
            message.componentIDs = new string[shopEquipment.selectedEquipmentSlots.Count];
            message.amount = new uint[shopEquipment.selectedEquipmentSlots.Count];
            for (int i = 0; i < shopEquipment.selectedEquipmentSlots.Count; i++)
            {
                message.componentIDs[i] = shopEquipment.selectedEquipmentSlots[i].Component.SerializedID;
                message.amount[i] = (shopEquipment.selectedEquipmentSlots[i] as ItemShopSlotUI).entry.quantityBought;
                // cost is the total from the last UpdateTrade, not recomputed from the selection.
                message.cost = (int)currPrice;
                message.target = Player.local.ship;
            }
            message.SendToAll(NetworkMessages.PurchuaseItemMessage);
        }

        //Trades and automatically grab the correct item to slot it into the ship
        public void TradeAndAutoEquip()
        {
            //Send a message with ID to do so
            PurchuaseItemMessage message = new PurchuaseItemMessage(null, true);
            message.componentIDs = new string[shopEquipment.selectedEquipmentSlots.Count];
            message.amount = new uint[shopEquipment.selectedEquipmentSlots.Count];
            for (int i = 0; i < shopEquipment.selectedEquipmentSlots.Count; i++)
            {
                message.componentIDs[i] = shopEquipment.selectedEquipmentSlots[i].Component.SerializedID;
                message.amount[i] = (shopEquipment.selectedEquipmentSlots[i] as ItemShopSlotUI).entry.quantityBought;
                message.cost = (int)currPrice;
                message.target = Player.local.ship;
            }
            message.SendToAll(NetworkMessages.PurchuaseItemMessage);
        }

        //Network callback
        public void NetworkTradeCallback(NetworkMessage nmsg)
        {
            PurchuaseItemMessage message = nmsg.ReadMessage<PurchuaseItemMessage>();

            //Is this for the local player?
            bool isLocal = Player.local.ship == message.target;
            if (isLocal)
            {
                //If the player can afford all of this...
                if (Player.local.money < message.cost)
                {
                    return;
                }
                Player.local.money -= message.cost;
            }

            ShipComponent toSend = null;
            //No need to instantiate, they are synced to instances on start
            for(int i = 0; i < message.componentIDs.Length; i++)
            {
                // IDs resolve to components already loaded; a missing ID is logged and skipped
                // while the rest still go through.
                toSend = ShipComponent.GetByID(message.componentIDs[i]);
                if (toSend == null)
                {
                    Debug.LogError("Unable to find component with ID " + message.componentIDs[i]);
                    continue;
                }

                ShipBehaviour targetShip = message.target.GetComponent<ShipBehaviour>();
                ShipComponent newInstance = toSend;
                // Types listed in referenceTypes are handed over as the shared object; all other
                // types get a fresh copy.
                if (!ShipComponent.referenceTypes.Contains(newInstance.GetType()))
                    newInstance = ShipComponent.CreateInstanceFrom(toSend);

                // The auto-equip path copies the component again and ignores amount; only the
                // inventory path adds amount of the item.
                if (message.autoEquip)
                {
                    //Auto put the component into appropriate item slots
                    targetShip.AutoEquipItem(ShipComponent.CreateInstanceFrom(newInstance));
                }
                else
                {
                    targetShip.inventory.AddItem(newInstance, message.amount[i]);
                }
            }
            if (isLocal)
            {
                // After a local purchase the inventory view is rebuilt and the trade button is
                // rechecked against the reduced money.
                RebuildInventory();
                tradeButton.interactable = currPrice <= Player.local.money && shopEquipment.selectedEquipmentSlots.Count > 0 && Player.local.shipBehaviour != null;
            }
        }
	}
}
