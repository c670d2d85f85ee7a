/*
 * Runs one networked ship: SetupShip clones the ship data, inventory and mount components so each
 * ship owns its copies, then every frame ticks weapon cooldowns, power regeneration, heat, mounted
 * components and hyperdrive charge. Shots go through TryShootWeapon, which checks cooldown, heat,
 * power and ammo, fires locally, then sends a command that the server relays as an RPC so other
 * clients replay the shot. Damage is scaled by weapon class and drains shields before armor; at
 * zero armor a death command reaches the server, whose RPC pays the local killer, posts a kill
 * message and hands the object to the pool. Armor, temperature, faction name and power-core name
 * are synced variables written through the Network* properties, and the two names rebuild the
 * faction and power core through hooks. Write and Read save position, rotation and inventory
 * relative to the universe origin.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using VS;
using VS.Assets;
using VS.AI.Ships;
using VS.Controllers;
using VS.Factions;
using VS.Heat;
using VS.Power;
using VS.Serialization;
using VS.Shields;
using VS.Sensor;
using VS.Thrusters;
using VS.UI;
using VS.Universe;
using VS.Weapons;

namespace VS.Ships {

	public class ShipBehaviour : NetworkBehaviour, ISerializableCustom {

		#region FIELDS
		public List<ThrusterBehaviour> thrusters;
		/// <summary>
		/// Per-slot scene data (spot transform, cooldown, extra components). Entry i pairs with
		/// ship.weaponMounts[i], and loops index one list by the other's count, so both lists must
		/// have the same length.
		/// </summary>
		public List<WeaponMountShipData> mounts;

		public AudioSource thrusterSound;
		[HideInInspector]
		public float thrusterParticleStartSize;

		/// <summary>
		/// Holds the asset until SetupShip replaces it with a private clone; OnEnable puts the
		/// prefab's asset back so a reused ship is set up from scratch.
		/// </summary>
		public Ship ship;
		[HideInInspector]
		public Vector3 startRot;
		private ShipMotor motor;

		/// <summary>
		/// SetupShip swaps this for a copy unless its name already contains "(Clone)".
		/// </summary>
		public Inventory inventory = ScriptableObject.CreateInstance<Inventory> ();

		/// <summary>
		/// Always written through Networkarmor so dirty bit 1 is set; CheckArmor keeps it between 0
		/// and ship.armor.
		/// </summary>
		[SyncVar] public float armor;
		/// <summary>
		/// Rises while the power core regenerates and falls 25 per second while above the core's
		/// minimum heat plus one; written through Networktemperature (dirty bit 4 is faction, 2 is
		/// this).
		/// </summary>
		[SyncVar] public float temperature;
		
		public Faction faction;
		/// <summary>
		/// Changes arrive through OnFactionChange, which turns the name into the faction object.
		/// </summary>
		[SyncVar (hook = "OnFactionChange")]
		public string factionName;

		
		public PowerCore powerCore;
		[SyncVar (hook = "OnPowerChange")]
		public string powerCoreName;
		/// <summary>
		/// Local only, never synced. Kept between 0 and powerCore.amount by UpdatePower, UsePower
		/// and ShootWeapon.
		/// </summary>
		public float currPower;
		
		private GameObject clickableColliderGO;
		private SphereCollider clickableCollider;

		[Range(0.005f, 0.25f)]
		public float customSpeedLimitModifier = 0.02f;
		[System.NonSerialized]
		public float hyperdriveCharge;
		[System.NonSerialized]
		public bool chargingHyperdrive;

		[HideInInspector]
		public bool onScreen;
		/// <summary>
		/// Stops SetupShip from running twice, and lets OnEnable tell a reused pooled ship from a
		/// fresh one.
		/// </summary>
		private bool setup;
		/// <summary>
		/// Screen-space position refreshed in LateUpdate; its z is the distance in front of the
		/// camera.
		/// </summary>
		public Vector2 screenPos;

		[System.NonSerialized, HideInInspector]
		public SensorBehaviour sensor;

		#endregion

		#region METHODS
		/// <summary>
		/// Hook for powerCoreName. Empty names are ignored, and SetPowerCore only acts while no
		/// core is set, so the first valid name decides the core.
		/// </summary>
		void OnPowerChange(string componentGUID) {
			if (!string.IsNullOrEmpty(componentGUID)) {
				NetworkpowerCoreName = componentGUID;
				SetPowerCore(componentGUID);
			}
		}

		void OnFactionChange(string fullName) {
			if (!string.IsNullOrEmpty(fullName)) {
				// On a host the property setter would call this hook again, but syncVarHookGuard
				// is already set by the outer setter, so the nested write only stores the value.
				NetworkfactionName = fullName;
				SetFaction(fullName);
			}
		}

		//Initilization

		// A pooled ship handed out again after its death starts over, at rest, as its prefab's ship with
		// its cargo (SetupShip sets it up again), and is an active ship again.
		void OnEnable() {
			// Only true after SetupShip, so the first enable of a new object skips the reset and
			// Start registers the ship instead.
			if (!setup)
				return;
			ShipBehaviour prefab = ship.shipPrefab.GetComponent<ShipBehaviour> ();
			ship = prefab.ship;
			inventory = prefab.inventory;
			setup = false;
			// The chained assignment zeroes both linear and angular velocity.
			GetComponent<Rigidbody> ().velocity = GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
			Engine.inst.activeShips.Add (this);
		}

		void Start() {
			// Paired with the removal in RpcDie; OnEnable adds the ship again on reuse.
			Engine.inst.activeShips.Add (this);
			motor = GetComponent<ShipMotor> ();
			sensor = GetComponent<SensorBehaviour> ();

			// The initial sync in OnDeserialize sets the name fields without calling the hooks, so
			// a remote player's core and faction are built here from those names.
			if (IsRemotePlayer ()) {
				Debug.Log (gameObject.name + " is a remote player!");
				SetPowerCore (powerCoreName);
				SetFaction (factionName);
			}
			
			SetupSelectionCollider ();
		}

		/// <summary>
		/// Layout is six floats (position minus the universe origin, then Euler angles) followed by
		/// the inventory; Read must consume them in the same order. A ship at x=105 with the origin
		/// at x=100 writes 5, and reading it with the origin at x=300 puts it at 305.
		/// </summary>
		public void Write (Stream stream) {
			BinaryWriter bw = new BinaryWriter (stream);
			bw.Write (transform.position.x-UniverseTranslator.inst.transform.position.x);
			bw.Write (transform.position.y-UniverseTranslator.inst.transform.position.y);
			bw.Write (transform.position.z-UniverseTranslator.inst.transform.position.z);
			bw.Write (transform.eulerAngles.x);
			bw.Write (transform.eulerAngles.y);
			bw.Write (transform.eulerAngles.z);

			inventory.Write (stream);
		}

		public void Read (Stream stream) {
			BinaryReader br = new BinaryReader (stream);

			// Written relative to the universe's origin, so it is read back relative to it.
			transform.position = new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ()) + UniverseTranslator.inst.transform.position;
			transform.rotation = Quaternion.Euler (new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ()));

			inventory.Read (stream);
		}

		/// <summary>
		/// Power regeneration runs before heat so the heat it adds is cooled in the same frame;
		/// cooldowns tick before the weapons update.
		/// </summary>
		void Update() {
			UpdateCooldowns ();
			UpdatePower ();
			UpdateHeat ();
			UpdateWeapons ();
			
			UpdateHyperdrive();
		}

		void UpdateHyperdrive() {
			if (!chargingHyperdrive)
				return;

			// Dividing by 10 makes a full charge take ten seconds, e.g. 600 frames at 60 fps.
			hyperdriveCharge += Time.deltaTime / 10;

			if (hyperdriveCharge >= 1) {
				chargingHyperdrive = false;
				motor.hyperdrive = true;
				hyperdriveCharge = 0;

				// With hyperdrive now on, the custom speed limit is switched off before the motor
				// toggles.
				motor.useCustomSpeedLimit = !motor.hyperdrive;
				motor.ToggleHyperdrive ();
			}
		}
	    
		/// <summary>
		/// Walks up from child to the root and returns the first ShipBehaviour found on an object
		/// tagged "Ship" that is not on the LocalPlayer layer, or null. A tagged object without the
		/// component is passed over and the walk continues upward.
		/// </summary>
		public static ShipBehaviour GetFromChildObject(Transform child) {
			Transform currTrans = child;
			while (true) {	
				if ((currTrans.gameObject.tag == "Ship") && 
						(currTrans.gameObject.layer != LayerMask.NameToLayer("LocalPlayer"))
				) {
					ShipBehaviour ship = currTrans.GetComponent<ShipBehaviour>();
					if (ship != null)
						return ship;
				}
				if (currTrans.parent != null) {
					currTrans = currTrans.parent;
				} else break;
			}
			return null;
		}

		

		void LateUpdate () {
			if (RTSCamera.inst == null)
				return;
			
			screenPos = Camera.main.WorldToScreenPoint (transform.position);

			// Add and Remove are only called when the flag flips, so the camera gets one of each
			// per entry and exit. While the camera is disabled the flag still flips but its list
			// is not touched.
			if (!onScreen) {
				if (RTSCamera.IsOnScreen(screenPos)) {
					onScreen = true;
					if (RTSCamera.inst.enabled)
						RTSCamera.inst.AddOnScreen (this);
				}
			} else {
				if (!RTSCamera.IsOnScreen (screenPos)) {
					onScreen = false;
					if (RTSCamera.inst.enabled)
						RTSCamera.inst.RemoveOnScreen (this);
				}
			}
		}

		public bool IsRemotePlayer () {
			// A ship is remote when it is neither this client's player nor driven by the AI
			// controller.
			return ((isLocalPlayer == false) && (GetComponent<DefaultShipAIController>() == null));
		}

		public bool IsControlledByAI () {
			return (GetComponent<DefaultShipAIController>() != null);
		}
		
		//Main functions

		public void SetupShip () {
			if (setup)
				return;

			setup = true;

			// Instantiate copies the asset, and the "(Clone)" suffix is stripped from the copy's
			// name.
			ship = Instantiate (ship);
			ship.name = ship.name.Replace ("(Clone)", string.Empty);

			if (!inventory.name.Contains("(Clone)")) {
				inventory = ShipComponent.CreateInstanceFrom<Inventory> (inventory);
			}

			// Starts at full armor from the cloned data.
			Networkarmor = ship.armor;
			if (tag != "Ship")
				tag = "Ship";

			// SetupWeapons must run first: it replaces ship.weaponMounts with clones, and
			// SetupComponents then attaches the mount components to those clones.
			SetupWeapons ();
			SetupComponents ();
			SetupThrusters ();

			CalculateMass(GetComponent<Rigidbody>());
			// Mass is recomputed every 0.2 seconds for as long as the component exists, so
			// inventory changes reach the rigidbody.
			StartCoroutine (Updater (0.2f, MassUpdate));
		}

		/// <summary>
		/// Links both ways, parent pointer and the parent's children list, so UpdateWeapons reaches
		/// the component through mount.children.
		/// </summary>
		void SetupComponentsRecursive (ShipComponent component, ShipComponent parent) {
			component.SetParent(parent);
			parent.children.Add(component);
		}

		/// <summary>
		/// Runs after SetupWeapons, whose second pass has already cloned each non-null component;
		/// null components or mounts are skipped.
		/// </summary>
		void SetupComponents () {
			for (int i = 0; i < mounts.Count; i++) {
				for (int j = 0; j < mounts[i].components.Length; j++) {
					if (ship.weaponMounts[i] != null && mounts[i].components[j] != null) {
						SetupComponentsRecursive (mounts[i].components[j], ship.weaponMounts[i]);
					}
				}
			}
		}

		void SetupThrusters () {
		}

		void SetupWeapons () { //Prepare weapon mounts

			for (int i = 0; i < ship.weaponMounts.Count; i++) {
				// Each ship gets its own mount copy, so heat and children are not shared with the
				// asset or other ships.
				ship.weaponMounts [i] = ShipComponent.CreateInstanceFrom<WeaponMount>(ship.weaponMounts [i]);
				if (ship.weaponMounts [i].MountedComponent != null) {
					Weapon original = ship.weaponMounts [i].MountedWeapon;
					// Not through the MountedWeapon setter: it would add a HUD weapon row for the copied mount's
					// old ship (for a preview, the live one).
					ship.weaponMounts [i].MountedComponent = ShipComponent.CreateInstanceFrom<Weapon>(original);
					// The clone also takes the original's place among the mount's children, with the mount
					// as its parent, so the per-frame update reaches it.
					ship.weaponMounts [i].children.Remove (original);
					ship.weaponMounts [i].children.Add (ship.weaponMounts [i].MountedWeapon);
					ship.weaponMounts [i].MountedWeapon.Init (this, ship.weaponMounts [i]);
				}
				// The mount becomes a root component fired from this ship's scene spot.
				ship.weaponMounts [i].mountSpot = mounts [i].spot;
				ship.weaponMounts [i].SetParent (null);
				ship.weaponMounts [i].ship = this;
			}

			for (int i = 0; i < mounts.Count; i++) {
				WeaponMountShipData mountData = mounts [i];
				for (int j = 0; j < mountData.components.Length; j++) { //Loop for components (coolers mostly)
					if (mountData.components[j] == null)
						continue;
					
					// Each extra component is replaced by a private copy before being initialised.
					mountData.components [j] = ShipComponent.CreateInstanceFrom(mountData.components [j]);
					// With its mount as parent: the copy kept the original's (for a preview, the live mount).
					mountData.components [j].Init (this, ship.weaponMounts[i]);
				} 
			}

			for (int i = 0; i < ship.mounts.Count; i++) {
				// Component mounts, where AutoEquipItem places shields, are cloned and initialised
				// with no parent.
				ship.mounts [i] = ShipComponent.CreateInstanceFrom<ComponentMount>(ship.mounts [i]);
				ship.mounts [i].Init (this, (ShipComponent)null);
			}
		}

		void SetupSelectionCollider () {
			// A child object on the Clickable layer carries the selection sphere, kept apart from
			// the ship's own colliders.
			clickableColliderGO = new GameObject ("ClickableCollider");
			clickableColliderGO.transform.SetParent (transform, false);
			clickableColliderGO.layer = LayerMask.NameToLayer ("Clickable");

			clickableCollider = clickableColliderGO.AddComponent<SphereCollider> ();
			// Only the starting size; FixedUpdate resizes it while an RTS camera exists.
			clickableCollider.radius = 2.5f;
		}

		public void SetPowerCore (string componentGUID) {
			if (powerCore == null) {
				if (!string.IsNullOrEmpty(componentGUID)) {
					Debug.Log("Setting core to: " + componentGUID + " for " + gameObject.name);
					// Looks the component up by its GUID, clones it and fills the power store to
					// the core's full amount.
					powerCore = (PowerCore)ShipComponent.CreateInstanceFrom(ShipComponent.GetByID(componentGUID));						
					currPower = powerCore.amount;
				}
			}
		}

		public void SetFaction (string fullName) {
			Debug.Log ("Setfaction of " + gameObject + " to " + fullName);
			// The looked-up object is cast to Faction; no empty-name check is made here, unlike
			// the hook.
			faction = (Faction)DictionarizedScriptableObject.GetByFullName(fullName);
		}

		/// <summary>
		/// Leads the target by its velocity times the flight time at the current distance. At 100
		/// units and projspeed 50 the flight time is 2 s, so a target moving at (10,0,0) is aimed
		/// 20 units ahead. The target's movement during flight is not re-solved.
		/// </summary>
		public static Vector3 GetIdealAim (Transform shooterTransform, Transform victimTransform, Rigidbody victimRB, float projspeed) {
			return victimTransform.position + 
				victimRB.velocity * Vector3.Distance(victimTransform.position, shooterTransform.position)/projspeed;
		}

		//Ship destruction/combat/miscellaneous functions
		public float GetHull () {
			// Current synced armor; GetMaxHull gives the ship data's full value.
			return armor;
		}

		public float GetMaxHull () {
			return ship.armor;
		}

		/// <summary>
		/// Runs on the server and forwards the death to every client.
		/// </summary>
		[Command]
		void CmdDie (GameObject killer) {
			CallRpcDie (killer);
		}

		/// <summary>
		/// Runs on each client, so each one spawns the death visual and removes the ship locally.
		/// </summary>
		[ClientRpc]
		void RpcDie (GameObject killer) {
			if (ship.onDeathPrefab != null) {
				GameObject deathVisual = Instantiate (ship.onDeathPrefab, transform.position, transform.rotation);

				if (Player.local.ship == gameObject) {
					Player.local.StartCoroutine (Player.local.EnableRespawn(1.5f));
					// Shows the respawn prompt: once it has faded in, a click respawns (PlayerShipUI).
					PlayerShipUI.local.ShowRespawnMessage (true);
				}
			}
			if (isLocalPlayer) {
				PlayerShipUI.local.ForceUpdate ();
			}

			// Maps an object to its Player, or null for AI and other non-player objects.
			Player killerPlayer = PlayerReference.GetFor (killer);
			Player deadPlayer = PlayerReference.GetFor (gameObject);

			// Only the killer's own client pays out, and the result is truncated to int. With
			// PriceTotal 1000 a player kill pays 1500 and an AI kill pays 1000.
			if ((killerPlayer != null) && (killerPlayer.isLocalPlayer)) {
				if (killer == gameObject) //Reclaim if player killed themself
					Player.local.money += (int)((ship.PriceTotal * GetHull()/GetMaxHull()));
				else if (deadPlayer != null) //Increased reward if player killed a player
					Player.local.money += (int)(ship.PriceTotal * 1.5f);
				else					//Else normal price
					Player.local.money += (int)(ship.PriceTotal);
			}

			// Object names by default, replaced by player names where a Player exists.
			string killerName = killer.name;
			string killedName = gameObject.name;

			if (killerPlayer != null) {
				killerName = killerPlayer.name;
			}

			if (deadPlayer != null) {
				killedName = deadPlayer.name;
			}

			KillUI.AddMessage (killerName, killedName);

			Engine.inst.activeShips.Remove (this);
			// A pooled enemy goes back to its pool, without the AI and shield its spawn added (a new spawn
			// adds them again); any other ship is destroyed.
			Destroy (GetComponent<DefaultShipAIController> ());
			ShieldBehaviour shieldBehaviour = GetComponent<ShieldBehaviour> ();
			if (shieldBehaviour != null)
				Destroy (shieldBehaviour.shieldObject);
			Destroy (shieldBehaviour);
			PoolingManager.Destroy (gameObject);
		}

		/// <summary>
		/// Returns true when armor is at or below zero, storing exactly 0. Otherwise armor above
		/// the maximum is cut back, e.g. 120 with max 100 becomes 100, and false is returned.
		/// </summary>
		bool CheckArmor () {
			if (armor <= 0) {
				Networkarmor = 0;
				return true;
			}
			if (armor > ship.armor)
				Networkarmor = ship.armor;
			return false;
		}

		public void Damage (ShipBehaviour damager, VS.Weapons.Weapon weapon, VS.Weapons.Projectile hit, float amount, bool ignoreShields = true) {
			if (weapon != null) {
				// A null weapon leaves the amount unscaled.
				amount *= Weapon.GetDamageMod (weapon.classification, ship.shipClass);
			}

			// Any damage cancels a charging hyperdrive and discards the charge; the local player's
			// controller is toggled too.
			if (chargingHyperdrive) {
				chargingHyperdrive = false;
				hyperdriveCharge = 0;
				motor.hyperdrive = false;
				motor.useCustomSpeedLimit = !motor.hyperdrive;

				if (isLocalPlayer) {
					PlayerShipController.local.ToggleHyperdrive ();
				}
			}

			// The default path: the full amount goes straight to armor.
			if (ignoreShields) {
				Networkarmor = armor - amount;
				if (CheckArmor ()) {
					if (damager != null)
						damager.gameObject.SendMessage ("OnKillObject", this, SendMessageOptions.DontRequireReceiver);
					// Without a damager (damage from the surroundings) the ship counts as its own killer.
					CallCmdDie (damager != null ? damager.gameObject : gameObject);
				}

			} else {
				// Three shield cases: an empty shield lets the hit through to armor, a larger hit
				// empties it and the rest goes to armor, and a smaller hit only drains it. With no
				// weapon, a 50 hit on a 30 shield sends 20 to armor and leaves the shield at 0.
				ShieldBehaviour shield = GetComponent<ShieldBehaviour> ();
				if (shield != null) {
					if (shield.currAmount <= 0) {
						Networkarmor = armor - amount;

						if (CheckArmor ()) {
							if (damager != null)
								damager.gameObject.SendMessage ("OnKillObject", this, SendMessageOptions.DontRequireReceiver);
							CallCmdDie (damager != null ? damager.gameObject : gameObject);
						}

						shield.NetworkcurrAmount = 0;

						if (Player.local.shipBehaviour == this) {
							PlayerShipUI.local.playerShipGUI.OnTakeDamage (false, amount);
						}
					} else if (amount > shield.currAmount) { //Overkill
						if (Player.local.shipBehaviour == this) {
							PlayerShipUI.local.playerShipGUI.OnTakeDamage (true, amount);
						}
						Damage (damager, weapon, hit, amount - shield.currAmount, true); //Damage armor
						shield.NetworkcurrAmount = 0; //And zero shields
						shield.Hit ();
					} else {
						if (Player.local.shipBehaviour == this) {
							PlayerShipUI.local.playerShipGUI.OnTakeDamage (true, amount);
						}
						shield.NetworkcurrAmount = shield.currAmount - amount;
						shield.Hit ();
					}

				} else {
					// Without a shield component the hit is treated as ignoring shields.
					Damage (damager, weapon, hit, amount, true);
				}
			}
		}

		void FixedUpdate () {
			if (RTSCamera.inst != null) {
				// The radius grows with the square root of camera distance: at 200 units it is
				// sqrt(16) = 4, at 50 units it is 2, so distant ships stay clickable.
				clickableCollider.radius = Mathf.Pow (Vector3.Distance (transform.position, RTSCamera.inst.transform.position) * 0.08f, 0.5f);
			}
		}

		/// <summary>
		/// Calls callback every timeout seconds until the component is destroyed (Unity's null
		/// check). A negative timeout never calls it.
		/// </summary>
		IEnumerator Updater (float timeout, UnityAction callback) {
			if (timeout >= 0) {
				while (this != null) {
					yield return new WaitForSeconds (timeout);
					callback.Invoke ();
				}
			}
			yield return null;
		}

		/// <summary>
		/// Skipped until Start has set motor.
		/// </summary>
		void MassUpdate () {
			if (motor != null)
				CalculateMass (motor.rb);
		}

		/// <summary>
		/// Regeneration, and the heat it generates, only happen while below the cap; any overshoot
		/// is clipped. With amount 100, regen 10, currPower 99.5 and a 0.1 s frame, 100.5 becomes
		/// 100.
		/// </summary>
		void UpdatePower () {
			if (powerCore == null)
				return;

			if (currPower < powerCore.amount) {
				currPower += powerCore.regen * Time.deltaTime;
				Networktemperature = temperature + powerCore.heatGeneration * Time.deltaTime;
			}
			if (currPower > powerCore.amount)
				currPower = powerCore.amount;					
		}

		void UpdateHeat () {
			if (powerCore == null)
				return;

			// Cools at 25 per second, so a single step can end slightly below the threshold.
			if (temperature > powerCore.heat.min + 1) {
				Networktemperature = temperature - Time.deltaTime * 25;
			}		
		}

		void UpdateWeapons () {
			// Extra components not parented to a weapon mount are updated here.
			foreach (WeaponMountShipData wm in mounts) {
				foreach (ShipComponent component in wm.components) {
					// A component held by a weapon mount is updated with the mount's children below.
					if (component != null && !(component.Parent is WeaponMount))
						component._Update (Time.deltaTime);
				}
			}
			// Each weapon mount's children include its mounted weapon and any attached components.
			foreach (WeaponMount mount in ship.weaponMounts) {
				foreach (ShipComponent component in mount.children) {
					if (component != null)
						component._Update (Time.deltaTime);
				}
			}
		}

		/// <summary>
		/// All or nothing: returns false without spending when the store is short.
		/// </summary>
		public bool UsePower (float amnt) {
			if (amnt > currPower) {
				return false;
			}
			currPower -= amnt;
			return true;
		}

		void UpdateCooldowns () {
			foreach (WeaponMountShipData wm in mounts) {
				if (wm.cooldown > 0)
					wm.cooldown = Mathf.Clamp (wm.cooldown - Time.deltaTime, 0f, 1000f);
			}
		}

		/// <summary>
		/// Runs on the server and relays the shot to all clients.
		/// </summary>
		[Command]
		public void CmdShootWeapon (int slot, Vector3 target) {
			CallRpcShootWeapon (slot, target);
		}

		[ClientRpc]
		void RpcShootWeapon (int slot, Vector3 target) {
			// The owning client already fired in TryShootWeapon, so it skips the replay to avoid a
			// second projectile.
			if (!hasAuthority) {
				Debug.Log ("RPCSHOOT!");
				ShootWeapon (slot, target);
			}
		}

		public void TryShootWeapon (int slot, Vector3 target, Transform targetTransform = null) {

			if (mounts [slot].cooldown > 0 || (ship.weaponMounts [slot].MountedWeapon == null))
				return;

			// Refuses a shot that would push heat past 95% of max. With max 100 and 10 heat per
			// shot the limit is 85: heat 85 blocks the shot and 84 allows it.
			if (ship.weaponMounts [slot].heat.curr >= ship.weaponMounts [slot].heat.max * 0.95f - ship.weaponMounts [slot].MountedWeapon.heatGenerationPerShot)
				return;
			if (ship.weaponMounts [slot].MountedWeapon == null) {
				Debug.LogError ("Weapon #" + slot.ToString () + " is null!");
				return;
			}

			// The check uses the full per-shot cost, while ShootWeapon deducts that cost clamped
			// to the core's capacity.
			if (currPower >= ship.weaponMounts [slot].MountedWeapon.powerConsumptionPerShot) {

				if (HasAmmoFor(ship.weaponMounts [slot].MountedWeapon)) {
					// ShootWeapon returns null when the target is behind the ship; the command is
					// still sent and the cooldown set below.
					ProjectileBehaviour pb = ShootWeapon (slot, target);

					if (ship.weaponMounts [slot].MountedWeapon.projectile.tracks) {
						if (targetTransform != null && pb != null)
							pb.tracked = targetTransform;
					}


					CallCmdShootWeapon (slot, target);
					// One shot per 1/rateOfFire seconds, with a rate of 0 treated as 1. A rate of
					// 4 gives 0.25 s.
					mounts [slot].cooldown = 1f / (ship.weaponMounts [slot].MountedWeapon.rateOfFire == 0 ? 1f : ship.weaponMounts [slot].MountedWeapon.rateOfFire);
				}
			}
		}

		bool HasAmmoFor (Weapon weapon) {
			// Weapons with no ammo types always fire; otherwise any one listed type in the
			// inventory is enough.
			if (weapon.ammoUsed.Count == 0)
				return true;
			for (int i = 0; i < weapon.ammoUsed.Count; i++) {
				if (inventory.Contains (weapon.ammoUsed[i]))
					return true;
			}
			return false;
		}
		//Additional functions

		public void CalculateMass (Rigidbody rb) {
			float rbMass = 0;
			float totalComponentMass = 0;

			// Indexes ship.weaponMounts by each mounts entry, so the two lists must line up.
			for (int i = 0; i < mounts.Count; i++) {
				WeaponMountShipData currMount = mounts [i];

				foreach (ShipComponent component in currMount.components) {
					if (component != null)
						totalComponentMass += component.mass;
				}

				if (ship.weaponMounts [i].MountedWeapon != null) {
					totalComponentMass += ship.weaponMounts [i].MountedWeapon.GetTotalMass ();
				}
			}

			float inventoryMass = inventory.GetMass ();

			// Hull, inventory and equipment mass are added together, then the motor recomputes its
			// custom speed limit with the new mass in place.
			rbMass = ship.mass + inventoryMass + totalComponentMass;
			rb.mass = rbMass;

			if (motor != null)
				motor.CalcCustomSpeedLimit ();
		}

		ProjectileBehaviour ShootWeapon (int slot, Vector3 target, Transform targetTransform = null) {

			Vector3 targetDir = target - ship.weaponMounts [slot].mountSpot.position;
			// targetDir is not normalised, so the 0.2 threshold is in world units along forward. A
			// target 100 units away at 89 degrees gives about 1.7 and passes, which means almost
			// any target in the front half-space is accepted.
			float dot = Vector3.Dot (targetDir, motor.transform.forward);

			if (dot <= 0.2f) {
				return null;
			}

			// Clamped to 0 through the core's capacity; a core must be set by now.
			currPower -= Mathf.Clamp (ship.weaponMounts [slot].MountedWeapon.powerConsumptionPerShot, 0f, powerCore.amount);
			ship.weaponMounts [slot].heat.Add (ship.weaponMounts [slot].MountedWeapon.heatGenerationPerShot);
			// Removes one unit of whichever listed ammo type the inventory holds.
			inventory.RemoveAny<VS.Weapons.Ammo> (ship.weaponMounts [slot].MountedWeapon.ammoUsed, 1);

			GameObject projectile = Instantiate (ship.weaponMounts [slot].MountedWeapon.projectile.prefab);

			ProjectileBehaviour pb = projectile.GetComponent<ProjectileBehaviour> ();
			if (pb == null) {
				Debug.LogError (projectile.name + " is not a valid projectile because it does not a have ProjectileBehaviour Component!");
			}

			pb.SetOwner(this.gameObject, ship.weaponMounts [slot].MountedWeapon);
			pb.projectile = ship.weaponMounts [slot].MountedWeapon.projectile;

			Rigidbody rb = projectile.GetComponent<Rigidbody> ();
			if (rb == null)
				rb = projectile.AddComponent<Rigidbody> ();
			rb.useGravity = false;

			projectile.transform.position = ship.weaponMounts [slot].mountSpot.position;

			// A second prefab is spawned at the mount spot, parented to it, aligned with the
			// projectile and destroyed after 5 seconds.
			GameObject checker = Instantiate (ship.weaponMounts [slot].MountedWeapon.projectile.prefabOnExit);
			checker.transform.SetParent (ship.weaponMounts [slot].mountSpot, true);
			checker.transform.position = projectile.transform.position;

			projectile.transform.LookAt (target);

			// Spread is scaled by 0.01 into degrees per axis, so 100 gives a random turn within ±1
			// degree on each axis.
			float spread = ship.weaponMounts [slot].MountedWeapon.spread * 0.01f;

			projectile.transform.Rotate (Random.Range (-spread, spread), Random.Range (-spread, spread), Random.Range (-spread, spread));
			checker.transform.rotation = projectile.transform.rotation;

			Destroy (checker, 5f);

			// Set here too, so clients replaying the shot through the RPC also start the cooldown.
			mounts [slot].cooldown = 1f / (ship.weaponMounts [slot].MountedWeapon.rateOfFire == 0 ? 1f : ship.weaponMounts [slot].MountedWeapon.rateOfFire);

			// Plays the projectile prefab's clip once at 0.6 volume from the mount spot's source,
			// if both sources exist.
			AudioSource weaponSpotSource = mounts [slot].spot.GetComponent<AudioSource> ();
			if (weaponSpotSource != null) {
				AudioSource projectileSource = projectile.GetComponent<AudioSource> ();

				if (projectileSource != null) {
					weaponSpotSource.clip = projectileSource.clip;
					if (weaponSpotSource.clip != null) {
						weaponSpotSource.PlayOneShot (weaponSpotSource.clip, 0.6f);
					}
				}
			}

			return pb;
		}

		public void ShootAllWeapons (Vector3 target) {
			if (ship.weaponMounts.Count <= 0)
				return;

			// Slots past the end of ship.weaponMounts are skipped; null mounts are logged.
			for (int i = 0; i < mounts.Count; i++) {
				if (ship.weaponMounts.Count > i)
					if (ship.weaponMounts [i] != null) {
						TryShootWeapon (i, target);
					} else {
						Debug.LogError ("Can'T shoot weapon #" + i.ToString () + " because it is null!");
					}
			}
		}

		public void ApplyLoadout (ShipLoadout loadout) {
			for (int i = 0; i < loadout.equipped.Count; i++) {
				AutoEquipItem (ShipComponent.CreateInstanceFrom(loadout.equipped [i]));
			}
			for (int i = 0; i < loadout.inventory.Count; i++) {
				// Reference types are stored as shared assets; every other item is cloned before
				// it is added.
				if (ShipComponent.referenceTypes.Contains (loadout.inventory[i].type.GetType())) {
					inventory.AddItem (loadout.inventory [i].type, loadout.inventory [i].amount);
				} else {
					inventory.AddItem (ShipComponent.CreateInstanceFrom(loadout.inventory [i].type), loadout.inventory [i].amount);
				}
			}
		}

		public void AutoEquipItem(ShipComponent component) {
			// The type must match exactly, so subclasses fall through every branch and nothing is
			// equipped.
			if (component.GetType () == typeof(VS.Weapons.Weapon)) {

				// Uses the first empty mount that accepts the weapon; if none does, the weapon is
				// dropped silently.
				for (int i = 0; i < ship.weaponMounts.Count; i++) {
					if (ship.weaponMounts [i].MountedWeapon == null) {
						if (ship.weaponMounts [i].IsComponentMountable (component)) {
							Debug.Log ("Autoequipping weapon " + component.name + " on mount " + i + " - " + ship.weaponMounts[i].name);
							ship.weaponMounts [i].AddChild(component);
							component.SetParent (ship.weaponMounts [i]);
							break;
						}
					}
				}
			} else if (component.GetType () == typeof(Cooler)) {
				// Picks the armed mount with the fewest coolers, ties going to the lowest index
				// through the strict comparison. Counts of 2, 1 and 1 choose mount 1.
				int minCoolerCount = int.MaxValue;
				int minCoolerCountID = -1;

				for (int i = 0; i < ship.weaponMounts.Count; i++) {
					if (ship.weaponMounts [i].MountedWeapon != null) {
						if (ship.weaponMounts [i].children == null)
							continue;

						List<ShipComponent> coolers = ship.weaponMounts [i].children.FindAll (s => {
							if (s == null)
								return false;
							return (s.GetType () == typeof(Cooler));
						});

						int foundCoolers = coolers.Count;
						if (foundCoolers < minCoolerCount) {
							minCoolerCount = foundCoolers;
							minCoolerCountID = i;
						}
					}
				}

				if (minCoolerCountID >= 0) {
					Debug.Log ("Autoequipping cooler " + component.name + " on mount " + minCoolerCountID + " - " + ship.weaponMounts[minCoolerCountID].name);
					ship.weaponMounts [minCoolerCountID].AddChild (component);
				}
			} else if (component.GetType () == typeof(Shield)) {
				// The first component mount that is empty and accepts the shield; its ship is
				// filled in if unset.
				ComponentMount availableMount = ship.mounts.Find (m => {
					return (m.MountedComponent == null) && (m.IsComponentMountable (component));
				});
				if (availableMount != null) {
					if (availableMount.ship == null)
						availableMount.ship = this;
					Debug.Log ("Adding shield to " + availableMount.name);
					availableMount.AddChild (component);
				} else {
					Debug.LogWarning ("Unable to find a free mount for auto equipping " + component.name + " on " + ship.name);
				}
			}
		}
		#endregion
		/// <summary>
		/// Writing through these properties marks dirty bits 1, 2, 4 and 8 so the value is sent;
		/// plain field writes are not sent.
		/// </summary>
		public float Networkarmor { get { return armor; } [param: In] set { SetSyncVar (value, ref armor, 1u); } }
		public float Networktemperature { get { return temperature; } [param: In] set { SetSyncVar (value, ref temperature, 2u); } }
		/// <summary>
		/// On a host the hook runs at once, with syncVarHookGuard stopping the hook's own write
		/// from running it again.
		/// </summary>
		public string NetworkfactionName { get { return factionName; } [param: In] set { string param = value; uint dirtyBit = 4u;
		                       if (NetworkServer.localClientActive && !syncVarHookGuard)
		                       {
		                           syncVarHookGuard = true;
		                           OnFactionChange (value);
		                           syncVarHookGuard = false;
		                       }
		                       SetSyncVar (param, ref factionName, dirtyBit); } }
		public string NetworkpowerCoreName { get { return powerCoreName; } [param: In] set { string param = value; uint dirtyBit = 8u;
		                       if (NetworkServer.localClientActive && !syncVarHookGuard)
		                       {
		                           syncVarHookGuard = true;
		                           OnPowerChange (value);
		                           syncVarHookGuard = false;
		                       }
		                       SetSyncVar (param, ref powerCoreName, dirtyBit); } }
		/// <summary>
		/// Message ids set in the static constructor; they tie each command and RPC to its handler.
		/// </summary>
		static int kCmdCmdDie;
		static int kRpcRpcDie;
		/// <summary>
		/// Server-side entry: reads the killer in the order CallCmdDie wrote it and runs CmdDie.
		/// </summary>
		protected static void InvokeCmdCmdDie (NetworkBehaviour obj, NetworkReader reader)
		{
		    if (!NetworkServer.active)
		    {
		        Debug.LogError ("Command CmdDie called on client.");
		        return;
		    }
		    ((ShipBehaviour)obj).CmdDie (reader.ReadGameObject ());
		}
		static int kCmdCmdShootWeapon;
		static int kRpcRpcShootWeapon;
		protected static void InvokeCmdCmdShootWeapon (NetworkBehaviour obj, NetworkReader reader)
		{
		    if (!NetworkServer.active)
		    {
		        Debug.LogError ("Command CmdShootWeapon called on client.");
		        return;
		    }
		    ((ShipBehaviour)obj).CmdShootWeapon ((int)reader.ReadPackedUInt32 (), reader.ReadVector3 ());
		}
		/// <summary>
		/// On a host the command runs directly. Otherwise the message is built as a leading short,
		/// the message type, the command id, this object's netId and the arguments, then sent on
		/// channel 0.
		/// </summary>
		public void CallCmdDie (GameObject killer)
		{
			if (!NetworkClient.active)
		    {
		        Debug.LogError ("Command function CmdDie called on server.");
		        return;
		    }
			if (isServer)
			{
				CmdDie (killer);
				return;
			}
		    NetworkWriter writer = new NetworkWriter ();
		    writer.Write ((short)0);
		    writer.Write ((short)MsgType.Command);
		    writer.WritePackedUInt32 ((uint)kCmdCmdDie);
		    writer.Write (GetComponent<NetworkIdentity> ().netId);
			writer.Write (killer);
		    SendCommandInternal (writer, 0, "CmdDie");
		}
		public void CallCmdShootWeapon (int slot, Vector3 target)
		{
			if (!NetworkClient.active)
		    {
		        Debug.LogError ("Command function CmdShootWeapon called on server.");
		        return;
		    }
			if (isServer)
			{
				CmdShootWeapon (slot, target);
				return;
			}
		    NetworkWriter writer = new NetworkWriter ();
		    writer.Write ((short)0);
		    writer.Write ((short)MsgType.Command);
		    writer.WritePackedUInt32 ((uint)kCmdCmdShootWeapon);
		    writer.Write (GetComponent<NetworkIdentity> ().netId);
			// The slot travels as a packed uint and is read back as an int by
			// InvokeCmdCmdShootWeapon, with the target right after it.
			writer.WritePackedUInt32 ((uint)slot);
			writer.Write (target);
		    SendCommandInternal (writer, 0, "CmdShootWeapon");
		}
		protected static void InvokeRpcRpcDie (NetworkBehaviour obj, NetworkReader reader)
		{
		    if (!NetworkClient.active)
		    {
		        Debug.LogError ("RPC RpcDie called on server.");
		        return;
		    }
		    ((ShipBehaviour)obj).RpcDie (reader.ReadGameObject ());
		}
		protected static void InvokeRpcRpcShootWeapon (NetworkBehaviour obj, NetworkReader reader)
		{
		    if (!NetworkClient.active)
		    {
		        Debug.LogError ("RPC RpcShootWeapon called on server.");
		        return;
		    }
		    ((ShipBehaviour)obj).RpcShootWeapon ((int)reader.ReadPackedUInt32 (), reader.ReadVector3 ());
		}
		/// <summary>
		/// Server only: packs the killer after the RPC id and netId, in the order InvokeRpcRpcDie
		/// reads them.
		/// </summary>
		public void CallRpcDie (GameObject killer)
		{
			if (!NetworkServer.active)
		    {
		        Debug.LogError ("RPC Function RpcDie called on client.");
		        return;
		    }
		    NetworkWriter writer = new NetworkWriter ();
		    writer.Write ((short)0);
		    writer.Write ((short)MsgType.Rpc);
		    writer.WritePackedUInt32 ((uint)kRpcRpcDie);
		    writer.Write (GetComponent<NetworkIdentity> ().netId);
			writer.Write (killer);
		    SendRPCInternal (writer, 0, "RpcDie");
		}
		public void CallRpcShootWeapon (int slot, Vector3 target)
		{
			if (!NetworkServer.active)
		    {
		        Debug.LogError ("RPC Function RpcShootWeapon called on client.");
		        return;
		    }
		    NetworkWriter writer = new NetworkWriter ();
		    writer.Write ((short)0);
		    writer.Write ((short)MsgType.Rpc);
		    writer.WritePackedUInt32 ((uint)kRpcRpcShootWeapon);
		    writer.Write (GetComponent<NetworkIdentity> ().netId);
			writer.WritePackedUInt32 ((uint)slot);
			writer.Write (target);
		    SendRPCInternal (writer, 0, "RpcShootWeapon");
		}
		/// <summary>
		/// Registers each id with its Invoke handler so incoming messages reach the matching
		/// method.
		/// </summary>
		static ShipBehaviour()
		{
		    kCmdCmdDie = -684670273;
		    NetworkBehaviour.RegisterCommandDelegate(typeof(ShipBehaviour), kCmdCmdDie, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDie));
		    kCmdCmdShootWeapon = 1330572890;
		    NetworkBehaviour.RegisterCommandDelegate(typeof(ShipBehaviour), kCmdCmdShootWeapon, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdShootWeapon));
		    kRpcRpcDie = -1775433943;
		    NetworkBehaviour.RegisterRpcDelegate(typeof(ShipBehaviour), kRpcRpcDie, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDie));
		    kRpcRpcShootWeapon = -467851068;
		    NetworkBehaviour.RegisterRpcDelegate(typeof(ShipBehaviour), kRpcRpcShootWeapon, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcShootWeapon));
		    NetworkCRC.RegisterBehaviour("ShipBehaviour", 0);
		}
		/// <summary>
		/// A full write sends all four values in a fixed order. A delta write sends the dirty mask
		/// first and then only the marked values in bit order; a mask of 5 is followed by armor and
		/// factionName. If nothing is dirty, only the mask is written and false is returned.
		/// </summary>
		public override bool OnSerialize (NetworkWriter writer, bool forceAll)
		{
			if (forceAll)
			{
				writer.Write (armor);
				writer.Write (temperature);
				writer.Write (factionName);
				writer.Write (powerCoreName);
				return true;
			}
			bool dataWritten = false;
			if ((base.syncVarDirtyBits & 1u) != 0u)
			{
				if (!dataWritten)
				{
					writer.WritePackedUInt32 (base.syncVarDirtyBits);
					dataWritten = true;
				}
				writer.Write (armor);
			}
			if ((base.syncVarDirtyBits & 2u) != 0u)
			{
				if (!dataWritten)
				{
					writer.WritePackedUInt32 (base.syncVarDirtyBits);
					dataWritten = true;
				}
				writer.Write (temperature);
			}
			if ((base.syncVarDirtyBits & 4u) != 0u)
			{
				if (!dataWritten)
				{
					writer.WritePackedUInt32 (base.syncVarDirtyBits);
					dataWritten = true;
				}
				writer.Write (factionName);
			}
			if ((base.syncVarDirtyBits & 8u) != 0u)
			{
				if (!dataWritten)
				{
					writer.WritePackedUInt32 (base.syncVarDirtyBits);
					dataWritten = true;
				}
				writer.Write (powerCoreName);
			}
			if (!dataWritten)
			{
				writer.WritePackedUInt32 (base.syncVarDirtyBits);
			}
			return dataWritten;
		}
		/// <summary>
		/// Mirrors OnSerialize. The initial state sets the fields directly without hooks, which is
		/// why Start builds remote players' core and faction itself.
		/// </summary>
		public override void OnDeserialize (NetworkReader reader, bool initialState)
		{
			if (initialState)
			{
				armor = reader.ReadSingle ();
				temperature = reader.ReadSingle ();
				factionName = reader.ReadString ();
				powerCoreName = reader.ReadString ();
				return;
			}
			int dirtyBits = (int)reader.ReadPackedUInt32 ();
			if ((dirtyBits & 1) != 0)
			{
				armor = reader.ReadSingle ();
			}
			if ((dirtyBits & 2) != 0)
			{
				temperature = reader.ReadSingle ();
			}
			if ((dirtyBits & 4) != 0)
			{
				// Goes through the hook, so the faction and power-core objects are rebuilt as well
				// as the names.
				OnFactionChange (reader.ReadString ());
			}
			if ((dirtyBits & 8) != 0)
			{
				OnPowerChange (reader.ReadString ());
			}
		}
	}
}
