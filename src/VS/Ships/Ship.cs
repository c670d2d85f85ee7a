/*
 * Defines a ship template asset: its prefab, movement values per direction, armour, mass, price
 * and weapon and component mounts, plus helpers to save and spawn it. Write saves the ship's full
 * name, then each weapon mount, then each component mount. Loading calls Read to copy the named
 * template, then ReadMounts on the same stream, which walks the lists in the same order.
 * SpawnInstance instantiates the prefab at a network start position under a given parent and sets
 * its faction.
 */
using UnityEngine;
using VS.Factions;
using VS.Ships;
using VS.Utility;
using System.Collections.Generic;
using System;
using VS.Weapons;
using VS.Assets;

namespace VS.Ships
{
	[Serializable]
	public class OmniDirection
	{
		public float forward;
		public float backward;
		public float left;
		public float right;
		public float up;
		public float down;

		public OmniDirection (float forward, float backward, float left, float right, float up, float down)
		{
			this.forward = forward;
			this.backward = backward;
			this.left = left;
			this.right = right;
			this.up = up;
			this.down = down;
		}

		public OmniDirection ()
		{
			forward = backward = left = right = up = down = 0;
		}

		public override string ToString ()
		{
			return "(fwd: " + forward + ", bck: " + backward + ", l: " + left + ", r: " + right + ", u: " + up + ", d: " + down + ")";
		}
	}
	
	
	[Serializable]
	[@VSAsset]
	public class Ship : DictionarizedScriptableObject 
	{
		public static List<Ship> templates;

		public GameObject shipPrefab;
		public GameObject onDeathPrefab;

		public Sprite icon;

        public ShipClass shipClass;
        public Manufacturer manufacturer;

		public OmniDirection thrust;
		public OmniDirection turn;
		public OmniDirection maxSpeed;

        [SerializeField]
        private float price = 0;
        public float PriceTotal
        {
            get
            {
                if (priceTotal < 0)
                {
                    this.priceTotal = this.price;
                }

                return price;
            }
        }
        private float priceTotal = -1;

		
		[Tooltip ("Light Figher: 8\nHeavy Figher: 5\nVery Heavy Fighter: 3\nBomber: 2\nCorvette: 1\nDestroyer: 0.4\nDreadnought: 0.25")]
		public float turnAcceleration = 10f;
		public float armor = 1000;
		[Tooltip ("Mass when completely empty 1U = 10kg")]
		public float mass = 100f;
		public float hyperDriveMod = 1f;
		public float thrusterPowerConsumption = 1f;

		public List<WeaponMount> weaponMounts;
		public List<ComponentMount> mounts;

		public Vector3 camOffset;

		public bool hasHyperDrive;

	    /// <summary>
	    /// Only resets templates to a new empty list.
	    /// </summary>
	    public static void LoadTemplates()
	    {
	        templates = new List<Ship>();
	    }


		void OnEnable()
		{
			base.OnEnable();
		}

	
		public static GameObject SpawnInstance (Ship ship, Transform parent, Faction faction)
		{
			GameObject go = GameObject.Instantiate(ship.shipPrefab);
			Transform startPos = UnityEngine.Networking.NetworkManager.singleton.GetStartPosition();
			// The start pose is assigned as local values, and SetParent with false keeps local
			// values, so the pose ends up relative to parent rather than in world space.
			go.transform.localPosition = startPos.position;
			go.transform.localRotation = startPos.rotation;
            go.transform.SetParent(parent,false);
			ShipBehaviour shipBehaviour = go.GetComponent<ShipBehaviour>();
			if(shipBehaviour != null)
			{
				shipBehaviour.faction = faction;
			}
			// A prefab without a ShipBehaviour is still returned; only an error is logged.
			if(shipBehaviour == null)
			{
				Debug.LogError(go.name + " does not have a ShipBehaviour Component! Make sure it has one!");
			}
			return go;
		}
		
		

		public void Write (System.IO.Stream stream)
		{
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(stream);
			bw.Write(this.GetFullName());
			
			for (int i=0; i<weaponMounts.Count; ++i) {
				weaponMounts[i].WriteMount (stream);
			}
			
			for (int i=0; i<mounts.Count; ++i) {
				mounts[i].WriteMount(stream);
			}
		}
		
		/// <summary>
		/// Consumes only the name from the stream. An empty name, or any failure in the lookup or
		/// Instantiate, is logged and gives null; the mounts are left for ReadMounts.
		/// </summary>
		public static Ship Read (System.IO.Stream stream)
		{
			System.IO.BinaryReader br = new System.IO.BinaryReader(stream);
			string id = br.ReadString ();

			if (string.IsNullOrEmpty (id)) {
				Debug.LogError ("You have no ship saved.");
				return null;
			}
			Ship ret = null;
			try {
				ret = GameObject.Instantiate <Ship> ((Ship)Ship.GetByFullName(id));
				// Strips the suffix that Instantiate appends, so the copy keeps the template's
				// name.
				ret.name = ret.name.Replace("(Clone)", string.Empty);
				
			} catch (Exception e) {
				Debug.LogError("Exception trying to spawn a ship from save called: " + id);
				Debug.LogError(e.ToString());
			}
			return ret;
		}
		
		/// <summary>
		/// Mount counts and order must match the saved ship. A failing mount is logged, and the
		/// next one reads on from wherever the stream stopped.
		/// </summary>
		public void ReadMounts (System.IO.Stream stream)
		{
			
			for (int i=0; i<weaponMounts.Count; ++i) {
				try {
					weaponMounts[i].ReadMount (stream);
				} catch (Exception e) {
					Debug.LogError("Unable to read component #" + i + " of your " + name + " from save file.");
					Debug.LogError(e.ToString());
				}
			}
			
			for (int i=0; i<mounts.Count; ++i) {
				try {
					mounts[i].ReadMount (stream);
				} catch (Exception e) {
					Debug.LogError("Unable to read component #" + i + " of your " + name + " from save file.");
					Debug.LogError(e.ToString());
				}
			}
			
		}
	}
	
}
