/*
 * Holds ship components under a mount point, filters which ones may attach, and tracks one of them
 * as the mounted component shown in the UI. AddChild and SetParent both check IsComponentAllowed.
 * AddChild then uses IsComponentMountable to decide whether the new child becomes
 * MountedComponent, and initialises the child with the mount's ship and heat. WriteMount saves the
 * children as a list of serialized IDs, and ReadMount restores them, reusing children already
 * present before it creates new instances.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VS.Utility;
using System;

namespace VS
{
    [VS.Assets.@VSAsset]
	[Serializable]
	public class ComponentMount : ShipHeatedComponent
	{
		#region publicVars
		public Transform mountSpot;
		#endregion

		#region serializedVars
		[SerializeField]
		protected ShipComponent mountedComponent;

		[SerializeField]
		protected List<ComponentTypeWhiteList> allowedComponentTypes = null;
		[SerializeField, Tooltip("what components will be held in the UI if you doubleclick. Non-Slave components.")]
		protected List<ComponentTypeWhiteList> mountedComponentTypes = null;

	
		#endregion
		#region Accessors
		public ShipComponent MountedComponent
		{
			get {
				return mountedComponent;
			}
			set {
				mountedComponent = value;
		
			}
		}

		/// <summary>
		/// Clears this mount's own parent instead of taking the given one. An allowed component is
		/// recorded as mounted but is not added to children.
		/// </summary>
		public override void SetParent (ShipComponent component)
		{
			this.parent = null;

			if (IsComponentAllowed (component)) {
				MountedComponent = component;
			}
		}

		/// <summary>
		/// Check order matters. A null whitelist allows everything, null included. Otherwise null
		/// is refused, an empty list allows all, and a non-empty list needs an entry whose Equals
		/// accepts the component.
		/// </summary>
		protected bool IsComponentAllowed( ShipComponent component){
			if (allowedComponentTypes == null) {
				return true;
			}
			
			if (component == null) {
				return false;
			}
			
			if (allowedComponentTypes.Count == 0) {
				return true;
			}

			return (allowedComponentTypes.FindIndex ((ComponentTypeWhiteList entry) => {
				return entry.Equals (component);
			}) >= 0);
		}
		#endregion
		#region PublicMethods

		/// <summary>
		/// Format: the mount ID string, the child count as Int32, then one ID string per child. A
		/// null child is written as an empty string, so the count still matches what ReadMount
		/// loops over.
		/// </summary>
		public void WriteMount (System.IO.Stream stream)
		{
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(this.SerializedID);
			bw.Write (this.children.Count);
			
			Debug.Log("Mount has " + this.children.Count + " children.");
			
			for (int i=0; i<this.children.Count; ++i) {
				if(this.children[i] != null)
				{
					Debug.Log("serializing mount child: " + this.children[i].GetFullName());
					bw.Write(this.children[i].SerializedID);
				}
				else
				{
					bw.Write(string.Empty);
				}
			}
		}
	
		public void ReadMount (System.IO.Stream stream)
		{
			BinaryReader br = new BinaryReader(stream);
			
			// The mount's own ID is read only to move the stream past it to the count.
			string id = br.ReadString ();
			
			int numChildren = br.ReadInt32 ();
			
			Debug.Log("Mount has " + numChildren + " children.");
			// Each saved ID uses up at most one existing child from this copy. For example, with
			// two present children of ID A and three saved A entries, two are matched and one is
			// instantiated.
			List<ShipComponent> present = new List<ShipComponent>(this.children);
			
			for (int i=0; i<numChildren; ++i) {
				string childID = br.ReadString ();
				
				if(!string.IsNullOrEmpty(childID))
				{
					// A child the ship's setup already mounted (from its prefab) is saved too: it is
					// matched, not added twice.
					ShipComponent mounted = present.Find(c => c != null && c.SerializedID == childID);
					if (mounted != null) {
						present.Remove(mounted);
						continue;
					}
					Debug.Log("Trying to instantiate: " + childID);
					VS.ShipComponent childOriginal = ShipComponent.GetByID (childID);
					if (childOriginal == null) {
						Debug.LogError ("NULL ORIGIANL!");
					}
					VS.ShipComponent childInstance = ShipComponent.CreateInstanceFrom (childOriginal);
					if (childInstance == null) {
						Debug.LogError ("NULL INSTANCE!");
					}

					this.AddChild(childInstance);
				}
			}
		}

		public bool IsComponentMountable( ShipComponent component){
			
			if (mountedComponentTypes == null) {
				return true;
			}
			
			if (component == null) {
				return false;
			}
			
			if (mountedComponentTypes.Count == 0) {
				return true;
			}

			
			return (mountedComponentTypes.FindIndex ((ComponentTypeWhiteList entry) => {
				return entry.Equals (component);
			}) >= 0);
		}

		public override bool AddChild(ShipComponent newChild)
		{
			if (newChild == null) {
				return false;
			}
		
			if (IsComponentAllowed (newChild)) {

                base.AddChild (newChild);

                if(IsComponentMountable(newChild))
                    MountedComponent = newChild;

                // Init runs after the child is listed and gives it this mount's ship and heat
                // data.
                newChild.Init(this.ship, this.heat);
                return true;
			}
			
			return false;	
		}

        public override bool RemoveChild(ShipComponent child)
        {
            bool removed = base.RemoveChild(child);

            // Matching is by id rather than by reference, so removing any child whose id equals
            // the mounted one's clears MountedComponent.
            if (this.MountedComponent != null && child != null && this.MountedComponent.id == child.id)
            {
                this.MountedComponent = null;
            }

            return removed;
        }

		#endregion
	}

}
