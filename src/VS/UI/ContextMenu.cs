/*
 * Builds a single popup menu at the mouse position from a ContextMenuData. Open destroys any
 * previous menu, so current always refers to the one on screen. Start then creates one item per
 * entry and widens every item to the widest text. Releasing the left mouse button while no item is
 * hovered destroys the menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VS.UI.Windows;
using UnityEngine.UI;
namespace VS.UI {
	[System.Serializable]
	public class ContextMenu : MonoBehaviour
	{
	    private ContextMenuData data;
		public ContextMenuData Data
		{
			get { return data; }
			set { data = value; }
		}
		private CanvasGroup cg;

		private float itemWidth;
		public float ItemWidth
		{
			get { return itemWidth; }
			set { itemWidth = value; }
		}
		private bool opened = true;
		public bool Opened
		{
			get { return opened; }
			set
			{
				opened = value;
				Show(opened);
			}
		}
		public ShipComponent component;

		public bool hovered;
		public static ContextMenu current;
		private ContextMenuItem[] items;

		public static ContextMenu Open(ContextMenuData data, Transform parent, ShipComponent component)
		{
			//Create the menu
			if(current != null)
			{
				DestroyImmediate(current.gameObject);
			}
			GameObject go = new GameObject(data.name);
		    CanvasGroup cg = go.AddComponent<CanvasGroup>();
			ContextMenu menu = go.AddComponent<ContextMenu>();
			// cg is assigned before Opened is set, because the Opened setter calls Show, which
			// uses cg.
			menu.cg = cg;
		    menu.Data = data;
			menu.component = component;
			menu.Opened = true;
			cg.transform.SetParent(parent);
			menu.transform.position = Input.mousePosition;
			menu.transform.localScale = Vector3.one;
			current = menu;

			return menu;
		}
		void Start()
		{
			Build();
		}
		void Update()
		{
			// hovered is kept up to date by the items' pointer enter and exit handlers.
			if (Input.GetMouseButtonUp(0) && !hovered)
				DestroyImmediate(gameObject);
		}
		void Build()
		{
			items = new ContextMenuItem[data.items.Count];
			for(int i = 0; i < data.items.Count; i++)
			{
				items[i] = AddOption(i);
			}
			Debug.Log("Itemwidth is " + itemWidth);
			// Runs after every item has raised ItemWidth to fit its own text, so all items share
			// the widest width plus 16.
			for(int i = 0; i < items.Length; i++)
				(items[i].transform as RectTransform).sizeDelta = new Vector2(itemWidth + 16, (items[i].transform as RectTransform).sizeDelta.y);
		}

		ContextMenuItem AddOption(int cmid)
		{
			ContextMenuData.ContextMenuItem data = this.data.items[cmid];
			GameObject itemObject = GameObject.Instantiate<GameObject>(this.data.itemPrefab);
			ContextMenuItem setup = itemObject.GetComponent<ContextMenuItem>();
			setup.parent = this;
			setup.item = data;
			itemObject.transform.SetParent(transform);
			itemObject.transform.localScale = Vector3.one;
			RectTransform rt = itemObject.transform as RectTransform;
			// Each new item sits one row height below the previous one: the third child with a
			// 30-unit height goes to y = -60.
			rt.anchoredPosition = new Vector2(0, -(transform.childCount - 1) * rt.rect.height);
			setup.Initialize();
			
			return setup;
		}

		public void Show(bool opened)
		{
			// Hiding only fades the menu out and stops its input; the object stays active and
			// Update keeps running.
			cg.alpha = opened ? 1f : 0f;
			cg.interactable = opened;
			cg.blocksRaycasts = opened;
		}
	}
}
