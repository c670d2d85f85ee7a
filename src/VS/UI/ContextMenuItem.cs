/*
 * One clickable row of a ContextMenu: it shows its item's text and runs the item's script for each
 * pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VS.UI.Windows;
using UnityEngine.UI;

namespace VS.UI {
	public class ContextMenuItem : VSWindowButton
	{
		public ContextMenu parent;
		public ContextMenuData.ContextMenuItem item;
		private Text text;
		public Text Text
		{
			get
			{
				// Looked up once from the child named Text, then cached.
				if (text == null)
					text = transform.FindChild("Text").GetComponent<Text>();
				return text;
			}
		}

		public void Initialize()
		{
			Text.text = item.displayText;
			// Reads the cached field, which the Text getter above has just filled, and widens the
			// parent to the widest item so far.
			if (parent.ItemWidth < text.preferredWidth)
				parent.ItemWidth = text.preferredWidth;
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			item.OnEnter.Run();
			// While hovered is true, the parent's Update does not close the menu on mouse release.
			parent.hovered = true;
			// closesWhenClicked hides the current menu rather than destroying it.
			if (item.OnEnter.closesWhenClicked)
				ContextMenu.current.Show(false);
		}
		public override void OnPointerDown(PointerEventData eventData)
		{
			Debug.Log("DOWN!");
			base.OnPointerDown(eventData);
			item.OnDown.Run();
			if (item.OnDown.closesWhenClicked)
				ContextMenu.current.Show(false);
		}
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			item.OnUp.Run();
			if (item.OnUp.closesWhenClicked)
				ContextMenu.current.Show(false);
		}
		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
			item.OnExit.Run();
			parent.hovered = false;
			if (item.OnExit.closesWhenClicked)
				ContextMenu.current.Show(false);
		}
	    private void Start()
	    {
	        // Base setup runs in Start, separately from the Initialize above, which ContextMenu
	        // calls.
	        base.Initialize();
	    }
    }
}
