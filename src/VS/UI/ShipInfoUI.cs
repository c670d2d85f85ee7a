using UnityEngine;
using VS.Ships;
using VS.Utility.GameObjects;
using VS.Networking;
using System.Collections.Generic;
using System;

namespace VS.UI
{
	/// <summary>
	/// Window that shows a 3D preview of a ship with buttons over its equipment slots and a written
	/// info panel.
	/// </summary>
	public class ShipInfoUI : Windows.ShipEquipmentUI
	{

		public GameObject PreviewShipGameObject
		{
			get { return previewShipGameObject; }
		}
		private ShipBehaviour previewShip;
		public ShipBehaviour PreviewShip
		{
			get { return previewShip; }
		}
		private GameObject previewShipGameObject;

		public Camera shipViewRenderTextureCamera;

		public RectTransform infoContentContainer;
		public GUISkin infoGUISkin;

		public GameObject previewButtonPrefab;
		public RectTransform previewTransform;

		public AudioClip audioOnWrite;

		List<PreviewEquipmentButton> previewButtons;

		public void SetPreviewCameraZoom( float zoom )
		{
			if ( shipViewRenderTextureCamera != null && ship != null )
			{
				// Zoom away from the center of the object, or how it'd be if the origin was at the bottom of it
				shipViewRenderTextureCamera.transform.position = (ship.ship.camOffset + Vector3.down * ship.ship.camOffset.y * 0.5f) * zoom;
			}
		}

		public static ShipInfoUI inst;

		void Start()
		{
			Initialize();
			// inst is set after Initialize, so code run during Initialize cannot use it yet.
			inst = this;
		}

		// Update is called once per frame
		void Update()
		{
			ProcessInput();
		}

		void CreatePreview(ShipBehaviour prefab)
		{
			previewShipGameObject = Instantiate( prefab.gameObject );
			previewShip = previewShipGameObject.GetComponent<ShipBehaviour>();
			// Moves the copy onto the preview layer so only the preview camera sees it, but keeps
			// Clickable and Unhittable objects on their own layers.
			previewShipGameObject.SetLayerDownwards( VSLayer.ShipInfoUI, ( GameObject go, int layer ) =>
			{
				if ( go.layer != VSLayer.Clickable && go.layer != VSLayer.Unhittable)
					go.layer = layer;
			} );
			previewShipGameObject.DestroyAllWith( ( GameObject g ) => { return g.name.Contains( "Afterburner" ); } );

			previewShip.transform.position = Vector3.zero;
			previewShip.transform.LookAt( new Vector3( 100, -50, -100 ) );
			// The network syncer is turned off so the local copy is not driven by network state,
			// and the ship behaviour so it never starts as a live ship (a sensor contact); then the
			// ship is set up.
			previewShip.GetComponent<MotorNetworkSyncer>().enabled = false;
			previewShip.enabled = false;
			previewShip.SetupShip();
		}

		void CreatePreviewButton( ItemSlotUI slot )
		{
			if ( previewButtons == null )
			{
				previewButtons = new List<PreviewEquipmentButton>();
			}

			GameObject go = Instantiate( previewButtonPrefab );
			go.transform.SetParent( previewTransform, false );
			PreviewEquipmentButton pb = go.GetComponent<PreviewEquipmentButton>();
			pb.target = slot.target;
			pb.component = slot.Component;
			pb.slot = slot;
			slot.previewButton = pb;
			previewButtons.Add( pb );
		}

		void DestroyPreviewButtons()
		{
			// Removes from the front until the list is empty, destroying each button's object as
			// it goes.
			while ( previewButtons.Count > 0 )
			{
				Destroy( previewButtons[0].gameObject );
				previewButtons.RemoveAt( 0 );
			}
		}

		protected override void OnMinimize()
		{
			if ( previewShipGameObject != null ) Destroy( previewShipGameObject );
			// Clearing the containers also takes out the preview buttons, but previewButtons still
			// holds references to them.
			equipmentList.equipmentContentContainer.ClearChildren();
			infoContentContainer.ClearChildren();
			previewTransform.ClearChildren();
		}

		#region Overrides

		public override void RebuildInventory()
		{
			// The old slots' preview buttons go with them.
			previewTransform.ClearChildren();
			base.RebuildInventory();
		}

		public override ItemSlotUI AddItemSlot ( ShipComponent component, Transform target, uint amount )
		{
			ItemSlotUI s = base.AddItemSlot( component, target, amount );
			// Selecting this slot also clears the info panel.
			s.additionalClears.Add( infoContentContainer );
			if ( target != null )
			{
				CreatePreviewButton( s );
			}

			return s;
		}

		public void ShowShip ( ShipBehaviour ship )
		{
			this.ship = ship;
			// A preview still shown goes before the new one is built.
			if ( previewShipGameObject != null ) Destroy( previewShipGameObject );
			CreatePreview( ship );
			SetPreviewCameraZoom( 1.2f );
			ShowShipInventory( ship );
			// A ship prefab (not in the scene) is described through its set-up preview copy, so the
			// prefab itself is never set up.
			StartCoroutine( ComponentInfoExtension.CreateShipInfo( ship.gameObject.activeInHierarchy ? ship : previewShip, ShipInfoUI.inst.infoContentContainer, infoGUISkin, this, audioOnWrite ) );
		}

		public void ShowShip ( Ship shipData )
		{
			ShowShip( shipData.shipPrefab.GetComponent<ShipBehaviour>() );
		}

		#endregion

	}
}
