/*
 * A window button pinned over a 3D transform of the ship preview, placed by projecting it through
 * ShipInfoUI's render-texture camera each frame. Each pointer handler first sets its own sprites,
 * colours and the clicked and hovering flags, then forwards the event to its ItemSlotUI. The flags
 * set by one handler choose the look used by the next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VS.UI.Windows;
using UnityEngine.Events;

namespace VS.UI
{
	// A button for affixing slots to transforms on 3d objects
	public class PreviewEquipmentButton : VSWindowButton, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public Transform target;
		public ShipComponent component;
		public ItemSlotUI slot;

		void Start()
		{
			Initialize();
		}

		// Update is called once per frame
		void Update()
		{
			if (target != null)
			{
				// Only x and y of the screen point are used as anchoredPosition; the depth in z is
				// dropped.
				Vector3 location = ShipInfoUI.inst.shipViewRenderTextureCamera.WorldToScreenPoint(target.position);
				RectTransform r = transform as RectTransform;
				r.anchoredPosition = new Vector2(location.x, location.y);
			}

			UpdateColor();
		}

		#region Event system interfaces

		public virtual void OnPointerDown( PointerEventData eventData )
		{
			TryPlaySound( soundOnDown );
			// All target images are walked, but sprite and colour states apply only at indices
			// those arrays reach, so shorter arrays leave the extra images unchanged.
			for ( int i = 0; i < targetImages.Length; i++ )
			{
				if ( spriteState.Length > i )
				{
					targetImages[i].sprite = spriteState[i].pressedSprite;
				}
				if ( colorState.Length > i )
				{
					currColor[i] = colorState[i].pressed;
				}
			}
			clicked = true;

			slot.OnPointerDown( eventData );
		}

		public virtual void OnPointerUp( PointerEventData eventData )
		{
			TryPlaySound( soundOnUp );
			for ( int i = 0; i < targetImages.Length; i++ )
			{
				if ( spriteState.Length > i )
				{
					targetImages[i].sprite = hovering ? spriteState[i].highlightedSprite : upSprite[i];
				}
				if ( colorState.Length > i )
				{
					currColor[i] = hovering ? colorState[i].highlighted : colorState[i].up;
				}
			}

			// onClick fires on release only while still hovering, so pressing and dragging off
			// cancels the click.
			if ( hovering && onClick != null )
			{
				onClick.Invoke();
			}
			clicked = false;

			slot.OnPointerUp( eventData );
		}

		public virtual void OnPointerEnter( PointerEventData eventData )
		{
			TryPlaySound( soundOnEnter );
			for ( int i = 0; i < targetImages.Length; i++ )
			{
				if ( spriteState.Length > i )
				{
					// Re-entering while still pressed restores the pressed look rather than the
					// highlight.
					targetImages[i].sprite = clicked ? spriteState[i].pressedSprite : spriteState[i].highlightedSprite;
				}
				if ( colorState.Length > i )
				{
					currColor[i] = clicked ? colorState[i].pressed : colorState[i].highlighted;
				}
			}
			Player.local.wndCursors.ApplyCursor( Player.local.wndCursors._default, 0 );
			hovering = true;

			slot.OnPointerEnter( eventData );
		}

		public virtual void OnPointerExit( PointerEventData eventData )
		{
			TryPlaySound( soundOnExit );
			for ( int i = 0; i < targetImages.Length; i++ )
			{
				if ( spriteState.Length > i )
				{
					targetImages[i].sprite = clicked ? spriteState[i].pressedSprite : upSprite[i];
				}
				if ( colorState.Length > i )
				{
					currColor[i] = clicked ? colorState[i].pressed : colorState[i].up;
				}
			}
			Player.local.wndCursors.ApplyCursor( Player.local.wndCursors._default, 1 );
			hovering = false;

			slot.OnPointerExit( eventData );
		}

		#endregion

	}
}
