/*
 * A list slot for one ship component inside a VSEquipmentList that can be selected, dragged and
 * dropped. A pointer release starts AddSlot, which shows the component's info and replaces the
 * list's selection unless Ctrl is held. A second release within 0.33 s opens the component as the
 * new parent level, and a middle-button release goes up one level. Starting a drag adds the slot
 * to the selection. Dropping onto a slot sends a reparent message for every movable selected
 * component. The Amount and Component setters refresh their texts through virtual methods that
 * subclasses override.
 */
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VS.UI.Windows;
using VS.Utility.GameObjects;
using VS.Ships;
using VS.Metrics;

namespace VS.UI
{
	public class ItemSlotUI : VSWindowButton, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
	{
		/// <summary>
		/// Assign through Component so that UpdateComponent refreshes the display; a value set in
		/// the inspector is shown from Start.
		/// </summary>
		[SerializeField]
		protected ShipComponent component;
		
		public Transform target;
		public List<Transform> additionalClears;
		
		[SerializeField]
		protected uint amount;
		
		public GUISkin infoGUISkin;
		
		public PreviewEquipmentButton previewButton;
		
		/// <summary>
		/// Must be assigned before any click, drag or drop, because all of them read or change its
		/// selectedEquipmentSlots.
		/// </summary>
		[System.NonSerialized][HideInInspector]
		public VSEquipmentList parentList;
		
		public Image icon;
		
		public UnityEvent onSelected;
		
		
		
		protected float lastClickTimeUp;
		protected float lastClickTimeDown;
		
		protected bool dragging;
		
		public bool hinting;
		
		[Tooltip("Used for hinting animation.")]
		public RawImage borderBG;
		
		public Text nameText;
		public Text weightText;
		public Text quantityText;
		public Text parentNameText;

		public uint Amount
		{
			set
			{
				amount = value;
				UpdateQuantityText();
			}

			get
			{
				return amount;
			}
		}

		public ShipComponent Component
		{
			set
			{
				component = value;
				UpdateComponent();
			}

			get
			{
				return component;
			}
		}
			

		/// <summary>
		/// Refreshes only when a component is set, because UpdateComponent dereferences it.
		/// </summary>
		void Start()
		{
			Initialize();

			if (component != null)
			{
				UpdateComponent ();
			}
		}

		protected virtual void UpdateComponent()
		{
			icon.enabled = component.icon != null;
			icon.sprite = component.icon;
			nameText.text = component.name.Replace("(Clone)", string.Empty);
			MassUnitConversion conversion = Mass.GetMassUnitConversion(MassUnit.Kilogram);
			// Counts of 0 or 1 show the single mass. For example, amount 4 with a converted unit
			// mass of 2.5 shows "10.0" followed by the unit symbol.
			if (amount <= 1 || amount == int.MaxValue)
			{
				weightText.text = string.Format("{0:0.0} {1}", component.mass * conversion.modFromVSMass, conversion.symbol);
			}
			else
			{
				weightText.text = string.Format("{0:0.0} {1}", component.mass * (float)amount * conversion.modFromVSMass, conversion.symbol);
			}
			parentNameText.text = component.Parent == null ? string.Empty : component.Parent.name.Replace("(Clone)", string.Empty);
		}

		protected virtual void UpdateQuantityText()
		{
			if (amount <= 1 || amount == int.MaxValue)
			{
				quantityText.text = string.Empty;
			}
			else
			{
				quantityText.text = amount.ToString() + "x";
			}

		}

		void Update()
		{
			UpdateColor();
			if (hinting)
			{
				OnHinted();
			}
		}

		protected virtual void OnHinted()
		{
			// The cosine of time*4 swings alpha between -1 and 1, with one full cycle every 2π/4,
			// about 1.57 s.
			borderBG.color = new Color(borderBG.color.r, borderBG.color.g, borderBG.color.b, Mathf.Cos(Time.time * 4f));
		}

		protected virtual void ShowInfo()
		{
			// Typed by the info window: a slot destroyed by a rebuild (a double click) would stop it
			// halfway and leave every later info waiting.
			ShipInfoUI.inst.StartCoroutine(ComponentInfoExtension.CreateInfo(component, ShipInfoUI.inst.infoContentContainer, infoGUISkin, ShipInfoUI.inst, ShipInfoUI.inst.audioOnWrite));
		}

		IEnumerator AddSlot(bool clear)
		{
			
			// Info is shown only for a slot that is not already selected. A plain click also
			// empties the extra containers and the selection, then waits until the end of the
			// frame before the add below.
			if (!parentList.selectedEquipmentSlots.Contains(this))
			{
				ShowInfo();
				if (clear)
				{
					for (int i = 0; i < additionalClears.Count; i++)
						additionalClears[i].ClearChildren();
					parentList.selectedEquipmentSlots.Clear();
					yield return new WaitForEndOfFrame();
				}
			}
			// Checked again because a Ctrl-click on a selected slot skips the block above; the
			// check keeps the slot from being added twice.
			if (!parentList.selectedEquipmentSlots.Contains(this))
				parentList.selectedEquipmentSlots.Add(this);

			onSelected.Invoke();
			yield return null;
		}

		void TryPlaySound(AudioClip clip)
		{
			if (clip == null)
			{
				return;
			}

			Player.local.audioSource2D.PlayOneShot(clip);
		}

		public virtual void OnDrag()
		{
			// The screen-space mouse position is written directly as the icon's anchored position.
			icon.rectTransform.anchoredPosition3D = Input.mousePosition;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			dragging = true;
			// Dragging an unselected slot adds it to the selection, so it moves together with the
			// slots selected earlier.
			if (!parentList.selectedEquipmentSlots.Contains(this))
				parentList.selectedEquipmentSlots.Add(this);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			dragging = false;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			OnDrag();
		}

		public virtual void OnDrop(PointerEventData eventData)
		{

			// Both the dragged object and the object under the pointer are expected to carry an
			// ItemSlotUI.
			Debug.Log("drop " + eventData.pointerDrag.GetComponent<ItemSlotUI>().Component.name 
				+ " on " + eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemSlotUI>().Component.name);

			// The target is the slot under the pointer, not necessarily this one. Selected
			// components of a non-movable type are skipped, as is one dropped on itself. Each
			// remaining component sends a ReparentAndRebuildUI message to all, carrying both ids.
			for (int i = 0; i < parentList.selectedEquipmentSlots.Count; i++)
			{
				ShipComponent dragged = parentList.selectedEquipmentSlots[i].component;
				if (ShipComponent.nonMoveableComponentTypes.Contains(dragged.GetType()))
				{
					Debug.Log("Unmoveable: " + dragged.name);
					continue;
				}
				ShipComponent target = eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemSlotUI>().component;
				if (dragged == target) continue;

				VS.Ships.ReparentMessage msg = new VS.Ships.ReparentMessage();
				msg.componentInstanceID = dragged.id;
				msg.newParentInstanceID = target.id;
				Debug.Log("Sending Reparent for " + dragged.name + " to " + target.name);
				msg.SendToAll(NetworkMessages.ReparentAndRebuildUIMessage);

			}
		}

		protected virtual ContextMenuData GetContextMenu()
		{
			return component.contextMenu;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);

			if (lastClickTimeDown > 0)
			{
				 float timeOfLastPress = Time.time - lastClickTimeDown;
			}

			if (eventData.button == PointerEventData.InputButton.Right)
			{
				// The menu opens under the slot's fourth ancestor, so the slot must sit at least
				// four levels deep in the hierarchy.
				ContextMenu.Open(GetContextMenu(), transform.parent.parent.parent.parent, component);
			}

			clicked = true;
			lastClickTimeDown = Time.time;
		}

		public virtual void OnDoubleClick()
		{

			// Removed from the selection before the list switches to this component as parent.
			parentList.selectedEquipmentSlots.Remove(this);
			parentList.MakeParentComponent(component);
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			// A middle-button release only goes up one level; it skips the sound, the selection
			// and the double-click timing.
			if (eventData.button == PointerEventData.InputButton.Middle)
			{
				parentList.GoUpOne();
				return;
			}

			base.OnPointerUp(eventData);

			TryPlaySound(soundOnUp);

			// Holding either Ctrl key passes clear as false, so the slot is added to the existing
			// selection.
			StartCoroutine(AddSlot(!(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))));

			// lastClickTimeUp starts at 0, so the first release never counts as a double click.
			// Releases at 5.00 s and 5.25 s are 0.25 s apart, which is under 0.33, so the second
			// one opens the component. AddSlot has already started by then.
			if (lastClickTimeUp > 0)
			{
				float timeOfPress = Time.time - lastClickTimeUp;
				if (timeOfPress < 0.33f)
				{
					OnDoubleClick();
				}
			}

			clicked = false;
			lastClickTimeUp = Time.time;
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
		}

		public override void OnPointerExit (PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
		}
	}
}
