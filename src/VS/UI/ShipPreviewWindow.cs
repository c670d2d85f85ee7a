/*
 * A pointer area over the ship preview. Dragging rotates the preview object by mouse movement, and
 * scrolling while hovering steps the target zoom by 0.05 within 0.6 to 1.5. The displayed zoom
 * eases toward that target and goes to SetPreviewCameraZoom every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using VS.UI;
using UnityEngine.EventSystems;

namespace VS.UI
{
	public class ShipPreviewWindow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		const float maxZoom = 1.5f; // zoomed out
		const float minZoom = 0.6f; // zoomed in

		public ShipInfoUI infoUI;
		bool touched;
		bool hovering;

		float actualZoom = 1.2f;
		float displayedZoom = 1.2f;


		void Start()
		{

		}

		void Update()
		{
			// At 60 fps the factor is 0.2, so each frame closes a fifth of the remaining gap.
			displayedZoom = Mathf.Lerp( displayedZoom, actualZoom, Time.deltaTime * 12f );

			if ( touched )
			{
				// Mouse Y is negated for pitch, and each axis unit turns the object 3 degrees.
				infoUI.PreviewShipGameObject.transform.Rotate( new Vector3( -Input.GetAxis( "Mouse Y" ), Input.GetAxis( "Mouse X" ), 0 ) * 3 );
			}

			if ( hovering )
			{
				// Scrolling up lowers the zoom, which moves the camera closer.
				if ( Input.mouseScrollDelta.y > 0 ) actualZoom -= 0.05f;
				if ( Input.mouseScrollDelta.y < 0 ) actualZoom += 0.05f;
				actualZoom = Mathf.Clamp( actualZoom, minZoom, maxZoom );
			}

			if ( infoUI != null ) infoUI.SetPreviewCameraZoom( displayedZoom );
		}

		public virtual void OnPointerDown( PointerEventData eventData )
		{
			touched = true;
		}

		public virtual void OnPointerUp( PointerEventData eventData )
		{
			touched = false;
		}

		public virtual void OnPointerEnter( PointerEventData eventData )
		{
			hovering = true;
		}

		public virtual void OnPointerExit( PointerEventData eventData )
		{
			hovering = false;
		}

	}
}
