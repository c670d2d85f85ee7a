/*
 * Lists ship components as item slots spawned from a prefab into a content container, stacked one
 * slot height apart. Navigation goes through the linked ShipEquipmentUI: MakeParentComponent
 * descends into a component, and GoUpOne moves to its parent. GoUpOne is reached by Backspace
 * while the pointer is over the list or by a middle-button release on it. Shop slots hold their
 * own copy of the offered component, and Clear empties the container while moving selected slots
 * aside so they survive.
 */
using UnityEngine;
using VS;
using UnityEngine.UI;
using VS.Ships;
using System;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using VS.Economy;
using VS.Economy.Shops;

namespace VS.UI.Windows {
    public class VSEquipmentList : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
        public RectTransform equipmentContentContainer;
        /// <summary>
        /// Holds selected slots that Clear moves out of the container; created in Start when not
        /// assigned.
        /// </summary>
        protected Transform temporaryContent;
        public GameObject itemSlotPrefab;
        public GUISkin infoGUISkin;
        public ShipEquipmentUI equipmentUI;
        bool hovering = false;

        public Transform TemporaryContent {
            get {
                return temporaryContent;
            }
        }

        /// <summary>
        /// Both lists are created in Start, so slots can be added only after it has run.
        /// </summary>
        [NonSerialized]
        public List<ItemSlotUI> equipmentSlots;
        [NonSerialized]
        public List<ItemSlotUI> selectedEquipmentSlots;

        void Start() {
            if(temporaryContent == null) {
                temporaryContent = new GameObject("Temporary Content").transform;
            }

            equipmentSlots = new List<ItemSlotUI>();
            selectedEquipmentSlots = new List<ItemSlotUI>();
        }

        void Update() {
            // hovering is set by the pointer enter and exit handlers, so Backspace acts only on
            // the list under the pointer.
            if(Input.GetKeyDown(KeyCode.Backspace) && hovering) {
                GoUpOne();
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData) {
            if(eventData.button == PointerEventData.InputButton.Middle) {
                GoUpOne();
            }
        }
        public virtual void OnPointerDown(PointerEventData eventData) {

        }
        public void OnPointerEnter(PointerEventData eventData) {
            hovering = true;
        }
        public void OnPointerExit(PointerEventData eventData) {
            hovering = false;
        }

        public void MakeParentComponent(ShipComponent component) {
            equipmentUI.CurrentParentComponent = component;
        }

        /// <summary>
        /// At the top level CurrentParentComponent is null, and nothing changes.
        /// </summary>
        public void GoUpOne() {
            if(equipmentUI.CurrentParentComponent != null) {
                equipmentUI.CurrentParentComponent = equipmentUI.CurrentParentComponent.Parent;
            }
        }

        public ItemSlotUI AddItemSlot(ShipComponent component, Transform target, uint amount) {
            GameObject itemSlot = Instantiate(itemSlotPrefab);
            RectTransform rT = itemSlot.transform as RectTransform;
            rT.SetParent(equipmentContentContainer, false);
            // childCount already includes the new slot, so the first slot keeps its prefab
            // position, the second moves down one slot height, the third two, and so on.
            rT.anchoredPosition += new Vector2(0, rT.sizeDelta.y * -(equipmentContentContainer.childCount - 1));

            ItemSlotUI item = itemSlot.GetComponent<ItemSlotUI>();
            item.Component = component;
            item.Amount = amount;
            item.infoGUISkin = infoGUISkin;
            item.target = target;
            item.parentList = this;

            equipmentSlots.Add(item);

            return item;
        }

        public ItemShopSlotUI AddShopItemSlot(ShopData.Entry entry) {
            GameObject itemSlot = Instantiate(itemSlotPrefab);
            RectTransform rT = itemSlot.transform as RectTransform;
            rT.SetParent(equipmentContentContainer, false);
            rT.anchoredPosition += new Vector2(0, rT.sizeDelta.y * -(equipmentContentContainer.childCount - 1));

            ItemShopSlotUI item = itemSlot.GetComponent<ItemShopSlotUI>();
            item.entry = entry;
            item.Component = entry.component;
            // Unity adds "(Clone)" to instantiated copies, so an entry that isn't a copy yet and
            // isn't of a referenceTypes type is cloned, and the slot holds its own instance rather
            // than the entry's.
            if(!item.Component.name.Contains("(Clone)") && !ShipComponent.referenceTypes.Contains(item.Component.GetType())) {
                item.Component = Instantiate(item.Component);
            }
            item.Amount = entry.quantityLeft;
            item.infoGUISkin = infoGUISkin;
            // Shop slots have no target transform.
            item.target = null;
            item.parentList = this;

            equipmentSlots.Add(item);

            return item;
        }

        public ItemSlotUI AddItemSlot(ItemStack stack, Transform target) {
            return AddItemSlot(stack.type, target, stack.amount);
        }

        public void Clear() {
            // Each pass takes child 0 and must remove it from the container: reparenting and
            // DestroyImmediate do that at once, whereas Destroy is deferred to the end of the
            // frame and the loop would never end.
            while(equipmentContentContainer.childCount > 0) {
                Transform child = equipmentContentContainer.GetChild(0);
                ItemSlotUI ui = child.GetComponent<ItemSlotUI>();
                if(selectedEquipmentSlots.Contains(ui)) {
                    Debug.Log(ui.Component.name + " is selected, we should not clear that.");
                    child.SetParent(temporaryContent);
                } else {
                    DestroyImmediate(child.gameObject);
                }
            }
        }
    }
}
