/*
 * Runs a shield on a ship: it spawns the visual and collider object, shows it on hits and fades it
 * out, and each frame regenerates or rebuilds the shield amount. As a client, Init sends the
 * shield's serialized ID to the server through CmdInit; otherwise it calls InitServer directly.
 * mat and renderer stay null until InitServer runs, so Update draws nothing before then. A
 * depleted shield disables its collider, counts down repairTimeout, comes back at a fraction of
 * full strength and regenerates from there.
 */
using UnityEngine;
using UnityEngine.Networking;
using VS.Ships;
using VS.UI;

namespace VS.Shields
{
	[RequireComponent(typeof(ShipBehaviour))]
	public class ShieldBehaviour : NetworkBehaviour
	{
		[SyncVar]
		public float currAmount;

		public Shield shield;
		public ShipBehaviour ship;
		public GameObject shieldObject;
		public Collider shieldCollider;
		public float repairTimeout;


		private float startAlpha;
		private float currAlpha;

		private float timeSinceLastHit;
		private Material mat;
		private new Renderer renderer;

		private Vector3 startScale;

		/// <summary>
		/// Shows the shield at its starting alpha and restarts the hit timer that Update checks
		/// before fading.
		/// </summary>
		public void Hit()
		{
			timeSinceLastHit = 0;
			currAlpha = startAlpha;
			renderer.enabled = true;
		}

		void Start()
		{
		}

		[Command]
		public void CmdInit(string shieldComponentID)
		{
			InitServer((VS.Shields.Shield)ShipComponent.GetByID(shieldComponentID));
		}
		protected void InitServer(VS.Shields.Shield shield)
		{
			this.shield = shield;

			shieldObject = GameObject.Instantiate<GameObject>(shield.shieldPrefab);

			// The shield object goes under a child named ShieldPivot and keeps its local
			// transform. An error is logged if that child is missing.
			Transform shieldPivot = transform.FindChild("ShieldPivot");
			if (shieldPivot == null)
			{
				Debug.LogError("Please create an empty object called ShieldPivot for " + gameObject.name);
			}
			shieldObject.transform.SetParent(shieldPivot, false);
			shieldObject.name = shield.name;

			ShieldLinkDamageBehaviour linkBehaviour = shieldObject.AddComponent<ShieldLinkDamageBehaviour>();
			linkBehaviour.ship = this.ship;
			linkBehaviour.shieldBehaviour = this;

			shieldCollider = shieldObject.GetComponent<Collider>();

			mat = shieldObject.GetComponent<Renderer>().material;

			renderer = shieldObject.GetComponent<Renderer>();
			renderer.enabled = false;
			// The starting alpha comes from the material's _alpha property. The shield stays
			// hidden until Hit.
			startAlpha = mat.GetFloat("_alpha");

			startScale = shieldObject.transform.localScale;

			currAmount = 0;
			repairTimeout = shield.repairTimeout;

		}
		public void Init(Shield shield)
		{
			if (shield == null)
			{
				Debug.LogError("There is no shield data defined for " + gameObject.name);
				DestroyImmediate(this);
				return;
			}

			if (this.ship == null)
			{
				ship = GetComponent<ShipBehaviour>();
			}


			if (isClient)
			{
				CmdInit(shield.SerializedID);
			}
			else
				InitServer(shield);

			if (this.ship.gameObject == Player.local.ship)
			{
				GraphicShipGUI.local.shield = shield.ShieldBehaviour;
			}
		}

		[Command]
		void CmdTimeout(float timeout)
		{
			RpcTimeout(timeout);
		}
		[ClientRpc]
		void RpcTimeout(float timeout)
		{
			this.repairTimeout = timeout;
			shieldCollider.enabled = false;

		}

		void Update()
		{

			if (mat != null)
			{
				mat.mainTextureOffset += Vector2.right * Time.deltaTime * 4;

				if (currAlpha > 0)
				{
					if (timeSinceLastHit > 0.12f)
					{
						// The fade speeds up as alpha drops. With startAlpha 1, currAlpha 0.5 and
						// a 0.02 s frame, alpha falls by 0.02*2*0.2 = 0.008.
						currAlpha -= Time.deltaTime * startAlpha / currAlpha * 0.2f;
						mat.SetFloat("_alpha", currAlpha);
					}
					Vector2 offset = mat.GetTextureOffset("_BumpMap") + Vector2.one * Time.deltaTime * 0.05f;
					mat.SetTextureOffset("_BumpMap", offset);
				}
				if (currAlpha < 0)
				{
					currAlpha = 0;
					mat.SetFloat("_alpha", currAlpha);
					renderer.enabled = false;
				}
			}

			if (renderer != null && renderer.enabled)
			{
				// World rotation is held at identity so the shield does not turn with the ship,
				// and its scale vector is rotated by the parent's rotation instead.
				shieldObject.transform.rotation = Quaternion.identity;

				if (transform.parent != null)
					shieldObject.transform.localScale = transform.parent.rotation * startScale;
			}

			// Depletion while regenerating starts the countdown locally and relays it through
			// CmdTimeout to RpcTimeout on clients, which also disables the collider there.
			if (currAmount <= 0 && repairTimeout == 0)
			{
				repairTimeout = shield.repairTimeout;
				shieldCollider.enabled = false;
				CmdTimeout(repairTimeout);
			}

			if (repairTimeout == 0)
			{
				float increase = 0f;

				if (currAmount < shield.amount)
				{
					// regen caps the rate per second. With amount 100, currAmount 90 and regen 5,
					// increase is 5, so 5*deltaTime is added.
					increase = Mathf.Clamp(shield.amount - currAmount, 0, shield.regen);
					currAmount += increase * Time.deltaTime;
				}

			}
			else
			{
				if (repairTimeout > 0)
				{
					repairTimeout -= Time.deltaTime;
				}
				else
				{
					// Once the countdown drops below zero the shield returns at, for example, 100
					// * 0.1 = 10, with its collider on and regeneration resumed.
					currAmount = shield.amount * shield.repairStartAmount;
					shieldCollider.enabled = true;
					repairTimeout = 0f;
				}
			}

			timeSinceLastHit += Time.deltaTime;
		}

		/// <summary>
		/// The setter goes through SetSyncVar with dirty bit 1, so the change is marked for sync.
		/// </summary>
		public float NetworkcurrAmount { get { return currAmount; } set { SetSyncVar (value, ref currAmount, 1u); } }
	}
}
