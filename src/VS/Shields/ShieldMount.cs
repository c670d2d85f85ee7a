using UnityEngine;
using VS.Heat;

namespace VS.Shields
{
	[VS.Assets.@VSAsset]
	[System.Serializable]
	public class ShieldMount : ComponentMount
	{
		#region publicVars
		
		#endregion
	    #region Accessors
	    /// <summary>
	    /// Setting a non-null shield also parents it here and adds it to children, so assigning
	    /// the same shield twice adds it twice.
	    /// </summary>
	    public Shield Mounted
		{
			get
			{
				return this.mountedComponent as Shield;
			}
			set
			{
				this.mountedComponent = value;
			    if (this.mountedComponent != null)
			    {
			        // As ShipComponent.AddChild does: the old parent drops it first.
			        this.mountedComponent.SetParent(this);
			        this.children.Add(this.mountedComponent);
			    }

				InitNewShield();
			}
		}

	    /// <summary>
	    /// Mounts never take a parent; the argument is ignored here, unlike the base which may
	    /// mount it.
	    /// </summary>
	    public override void SetParent(ShipComponent component)
	    {
	        this.parent = null;
	    }
        #endregion
        #region PublicMethods
        public Shield GetMounted()
		{
			return this.mountedComponent as Shield;
		}
		public void InitNewShield()
		{
			if (Mounted != null && this.ship == Player.local.shipBehaviour)
			{
				VS.UI.GraphicShipGUI.local.shield = Mounted.ShieldBehaviour;
			}
		}
		/// <summary>
		/// An allowed shield becomes Mounted here, which parents it and adds it to children; the
		/// base finds it listed already and initialises it.
		/// </summary>
		public override bool AddChild(ShipComponent newChild)
		{
			if (IsComponentAllowed(newChild))
			{
				this.Mounted = (VS.Shields.Shield)newChild;
			}
		    return base.AddChild(newChild);
		}
	    public override bool RemoveChild(ShipComponent child)
	    {
	        bool removed = base.RemoveChild(child);

            // Only an exact Shield type clears Mounted; subclasses of Shield stay mounted.
            if (child.GetType() == typeof(Shield))
            {
                this.Mounted = null;
            }

            return removed;
	    }
		#endregion
	}
}
