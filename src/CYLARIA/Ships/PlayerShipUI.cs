/*
 * Drives the local player's ship HUD in a Unity networked scene. Awake finds the ShipGUI canvas
 * and its template rows, and InitFor binds the HUD to a ship's rigidbody, motor, behaviour, sensor
 * and shield. Each physics step, FixedUpdate writes the speed readout and refreshes the sensor
 * contact list. Each frame, Update handles the respawn click and places per-target cursors, health
 * and shield bars, and off-screen arrows. Sensor rows, weapon rows and target markers are UI
 * objects cloned or built at runtime, and rows are stacked in 32-pixel steps below their hidden
 * template. Prefabs, sprites and factions are read from Player.local.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using VS;
using VS.Metrics;
using VS.Ships;
using VS.Sensor;
using VS.Shields;
using VS.Weapons;
using VS.UI;

namespace VS.Ships {

	public class PlayerShipUI : NetworkBehaviour {


		/// <summary>
		/// Set in Awake once the HUD is built and reset to null in OnDestroy, so other code can
		/// reach the active HUD through it.
		/// </summary>
		public static PlayerShipUI local;

		public SpeedUnit speedUnit;

		/// <summary>
		/// Refreshed from speedUnit at the start of every FixedUpdate, so a change of unit shows on
		/// the next physics step.
		/// </summary>
		SpeedUnitConversion speedConv;

		public CanvasGroup guicg;

		public GraphicShipGUI playerShipGUI;
		public Text speedText;
		public Text healthText;
		public Image healthImg;
		public Text shieldsText;
		public Image shieldsImg;
		public Text powerText;
		public Image powerImg;
		public RectTransform sensorContent;
		public GameObject sensorItemPrefab;
		public RectTransform weaponsContent;
		public GameObject weaponsItemPrefab;

		public CanvasGroup rspwnMsgCG;

		[SerializeField]
		public Rigidbody rb;
		[SerializeField]
		public ShipMotor motor;
		[SerializeField]
		public ShipBehaviour behaviour;

		[SerializeField]
		public SensorBehaviour sensor;

		/// <summary>
		/// Serializable holder for a target prefab reference; the shown code never reads it.
		/// </summary>
		[System.Serializable]
		public class Resources {
			/// <summary>
			/// The target prefab.
			/// </summary>
			public GameObject targetPrefab;
		}

		/// <summary>
		/// One selected target: the followed transform and its physics, ship and shield components,
		/// plus the HUD images built for it by CreateTargetCursor and CreateTargetStatus.
		/// </summary>
		[System.Serializable]
		public class Target {

			public Transform t;
			public Rigidbody rb;
			public ShipBehaviour ship;
			public Shields.ShieldBehaviour shield;

			[HideInInspector]
			public GameObject targetCursorImage;

			[HideInInspector]
			public Image targetHealthImage;

			[HideInInspector]
			public Image targetHealthEmptyImage;

			[HideInInspector]
			public Image targetShieldsImage;

			[HideInInspector]
			public Image targetShieldsEmptyImage;
			[HideInInspector]
			public Image targetIndicatorOutOfScreen;
		}

		float startOffset;
		float healthImgWidth;

		[SerializeField]
		public Shields.ShieldBehaviour shield;

		/// <summary>
		/// Rebinds the HUD to a ship: weapon rows are cleared first, components are read from the
		/// ship, and sensor and shield come from its ShipBehaviour. Weapon rows and sensor rows are
		/// then rebuilt for the new ship.
		/// </summary>
		public void InitFor(GameObject ship) {
			ClearWeapons();
			Debug.Log("INIT FOR " + ship.name);
			if (ship != null) {
				rb = ship.GetComponent<Rigidbody>();
				motor = ship.GetComponent<ShipMotor>();
				behaviour = ship.GetComponent<ShipBehaviour>();
			}
			if (behaviour != null) {
				playerShipGUI.SetShip(behaviour);
				sensor = behaviour.GetComponent<SensorBehaviour>();
				shield = behaviour.GetComponent<Shields.ShieldBehaviour>();
        	}
			InitWeapons(ship);
			UpdateSensor();
		}

		/// <summary>
		/// Polls once per frame until both Player.local and its ship exist, then binds the HUD to
		/// that ship.
		/// </summary>
		IEnumerator WaitUntilInitForPlayer() {
			while (Player.local == null) {
				yield return new WaitForEndOfFrame();
			}
			while (Player.local.ship == null) {
				yield return new WaitForEndOfFrame();
			}
			InitFor(Player.local.ship);
		}

		void Awake() {
			// Only the local player's instance keeps this component; on any other instance it
			// removes itself before touching the shared canvas.
			if (!isLocalPlayer) {
				Destroy(this);
				return;
			}

			Debug.Log("Initializing PlayerShipUI");

			// The HUD is found by object names under "ShipGUI", so renaming those scene objects
			// changes what is found here.
			guicg = GameObject.Find("ShipGUI").GetComponent<CanvasGroup>();
			speedText = guicg.transform.Find("Speed").GetComponent<Text>();
			playerShipGUI = guicg.transform.Find("ShipStatusBG").GetComponent<GraphicShipGUI>();
			rspwnMsgCG = guicg.transform.Find("Respawn").GetComponent<CanvasGroup>();
            sensorContent = (RectTransform)guicg.transform.Find("Sensor/Scroll View/Viewport/Content");
			sensorItemPrefab = (sensorContent.FindChild("Button")).GetComponent<Button>().gameObject;
			if (sensorItemPrefab == null) {
				Debug.LogError("unable to find a text component in your sensor scroll view content!");
			}else{
				// The template row is hidden and kept as the first child; UpdateSensor clones it
				// for each contact.
				sensorItemPrefab.SetActive(false);
			}

			weaponsContent = (RectTransform)guicg.transform.Find("Weapons/Scroll View/Viewport/Content");
			weaponsItemPrefab = (weaponsContent.FindChild("Button")).GetComponent<Button>().gameObject;
			if (weaponsItemPrefab == null) {
				Debug.LogError("unable to find a text component in your weapons scroll view content!");
			}else{
				// Same hidden-template scheme for weapon rows, which AddWeaponTracker clones.
				weaponsItemPrefab.SetActive(false);
			}

			local = this;

		}

		/// <summary>
		/// Sets the target.
		/// </summary>
		public void SetTarget(Transform t, bool overwriteSelection = true) {
			// A null transform is ignored and leaves the current selection as it is.
			if (t == null) {
				return;
			}

			// With overwriteSelection true, every earlier target and its HUD objects are removed
			// first, so only this one stays selected.
			if (overwriteSelection) {
				ClearTargets();
			}
			var target = new Target();
			target.t = t;
			target.rb = t.GetComponent<Rigidbody>();
			target.ship = t.GetComponent<ShipBehaviour>();
			
			targets.Add(target);
			// If CreateTargetCursor returns early for lack of Player.local or behaviour, the
			// cursor stays null and UpdateTarget skips this target.
			if (target.targetCursorImage == null) {
				CreateTargetCursor(target);
			}
			if (target.targetHealthImage == null) {
				CreateTargetStatus(target);
			}
			// Read from the target's ShipBehaviour, so target.ship must not be null when this line
			// runs.
			target.shield = target.ship.GetComponent<Shields.ShieldBehaviour>();
		}
		/// <summary>
		/// Creates the cursor from Player.local's prefab under the HUD canvas, with a sprite chosen
		/// from the pair of factions: our ship's and the target's.
		/// </summary>
		void CreateTargetCursor(Target t) {
			if (Player.local == null || behaviour == null) {
				return;
			}
			t.targetCursorImage = GameObject.Instantiate(Player.local.targetCursorPrefab);
			t.targetCursorImage.transform.SetParent(guicg.transform, false);
			var image = t.targetCursorImage.GetComponent<Image>();
			Sprite cursorImg = Player.local.targetCursors.GetFactioned(behaviour.faction, t.ship.faction);
			image.sprite = cursorImg;
		}

		/// <summary>
		/// Builds a bare UI image under the HUD canvas; the size is applied only when both width
		/// and height are non-zero, otherwise the default rect size is kept.
		/// </summary>
		private Image CreateImageObject(string name, Sprite sprite, float w = 0, float h = 0) {
			var go = new GameObject(name);
			go.transform.SetParent(guicg.transform, false);
			var image = go.AddComponent<Image>();
			image.sprite = sprite;
			if (w != 0 && h != 0) {
				image.rectTransform.sizeDelta = new Vector2(w, h);
			}
			return image;
		}

		void CreateTargetStatus(Target t) {
			if (Player.local == null) {
				return;
			}
			if (behaviour == null) {
				return;
			}
			
			// Every bar is sized to a quarter of the health sprite's texture, e.g. a 256x64
			// texture gives 64x16 bars.
			t.targetHealthEmptyImage = CreateImageObject("TargetHealthEmpty", Player.local.statusTextures.normal, Player.local.statusTextures.health.texture.width*0.25f, Player.local.statusTextures.health.texture.height*0.25f);
			// Hostile targets get the health sprite, all others the friendly sprite, so the bar
			// colour tells enemies from allies.
			if (behaviour.faction.isHostileTowards(t.ship.faction)) {
				t.targetHealthImage = CreateImageObject("TargetHealth", Player.local.statusTextures.health, Player.local.statusTextures.health.texture.width*0.25f, Player.local.statusTextures.health.texture.height*0.25f);
			}else{
				t.targetHealthImage = CreateImageObject("TargetHealth", Player.local.statusTextures.friendly, Player.local.statusTextures.health.texture.width*0.25f, Player.local.statusTextures.health.texture.height*0.25f);
			}
			t.targetHealthImage.type = Image.Type.Filled;
			t.targetHealthImage.fillMethod = Image.FillMethod.Horizontal;

			t.targetShieldsEmptyImage = CreateImageObject("TargetShieldsEmpty", Player.local.statusTextures.normal, Player.local.statusTextures.health.texture.width*0.25f, Player.local.statusTextures.health.texture.height*0.25f);
			t.targetShieldsImage = CreateImageObject("TargetShields", Player.local.statusTextures.shields, Player.local.statusTextures.health.texture.width*0.25f, Player.local.statusTextures.health.texture.height*0.25f);

			// The shield bars are turned half a turn and use fill origin 1 (right, for horizontal
			// fill), so they fill the other way from the health bar.
			t.targetShieldsEmptyImage.rectTransform.Rotate(Vector3.forward*180f);
			t.targetShieldsImage.rectTransform.Rotate(Vector3.forward*180f);

			t.targetShieldsImage.type = Image.Type.Filled;
			t.targetShieldsImage.fillMethod = Image.FillMethod.Horizontal;
			t.targetShieldsImage.fillOrigin = 1;

			Sprite targetIndicator = null;
			if (behaviour == null) {
				targetIndicator = Player.local.targetOutOfScreenTextures.GetFactioned(Player.local.faction, t.ship.faction);
			}else{
				targetIndicator = Player.local.targetOutOfScreenTextures.GetFactioned(behaviour.faction, t.ship.faction);
			}
			// The arrow shown at the screen edge when the target is outside the camera cone; its
			// sprite also depends on both factions.
			t.targetIndicatorOutOfScreen = CreateImageObject("TargetOutOfScreen", targetIndicator, 64, 64);
		}


		/// <summary>
		/// Ensures a CanvasGroup exists so the animation can fade the whole object through one
		/// alpha value.
		/// </summary>
		void DestroyFadeOut(GameObject go) {
			if (go.GetComponent<CanvasGroup>() == null) {
				go.AddComponent<CanvasGroup>();
			}
			StartCoroutine(DestroyFadeOutAnimation(go, 1f));
		}

		/// <summary>
		/// destroys a gameobject while fading it out
		/// </summary>
		IEnumerator DestroyFadeOutAnimation(GameObject go, float time = 1f) {
			// Alpha falls linearly with elapsed time: with time 1 s, after 0.25 s alpha is 0.75.
			// After the loop, alpha is pinned to 0 before the object is destroyed.
			var cg = go.GetComponent<CanvasGroup>();
			float timeElapsed = 0f;
			while (timeElapsed < time) {
				yield return new WaitForEndOfFrame();
				timeElapsed += Time.deltaTime;
				cg.alpha = 1f - (timeElapsed / time);
			}
			cg.alpha = 0f;
			Destroy(go);
		}

		void ClearTarget(Target t) {
			// The cursor is always destroyed, while the status images are destroyed only when the
			// empty health image exists, i.e. when CreateTargetStatus got past its early returns.
			Destroy(t.targetCursorImage);
			if (t.targetHealthEmptyImage != null) {
				Destroy(t.targetHealthEmptyImage.gameObject);
				Destroy(t.targetHealthImage.gameObject);
				Destroy(t.targetShieldsEmptyImage.gameObject);
				Destroy(t.targetShieldsImage.gameObject);
				Destroy(t.targetIndicatorOutOfScreen.gameObject);
			}
            // Removal here is what lets ClearTargets loop on the first element until the list is
            // empty.
            targets.Remove(t);
		}

		public void ClearTargets() {
			// ClearTarget removes the element it is given, so always clearing targets[0] drains
			// the list.
			while (targets.Count > 0) {
				ClearTarget(targets[0]);
			}
			targets.Clear();
		}

		void ShowTargetInFront(Target t, bool show = true) {
			// While the RTS camera is active the lead cursor stays hidden even for targets in
			// view; the bars follow show.
			if (RTSCamera.inst.enabled) {
				t.targetCursorImage.SetActive(false);
			}else{
				t.targetCursorImage.SetActive(show);
			}
			t.targetHealthImage.gameObject.SetActive(show);
			t.targetHealthEmptyImage.gameObject.SetActive(show);
			t.targetShieldsImage.gameObject.SetActive(show);
			t.targetShieldsEmptyImage.gameObject.SetActive(show);
			// The off-screen arrow is always shown in the opposite state to the bars.
			t.targetIndicatorOutOfScreen.gameObject.SetActive(!show);
		}

		/// <summary>
		/// Moves an off-screen marker to the screen edge in the target's direction and turns it to
		/// point that way. The offset from the screen centre is normalised; the dominant axis is
		/// pushed to the edge, minus half the element's size so it stays inside, and the other axis
		/// is scaled by half the screen on that axis.
		/// </summary>
		Vector3 ToScreenBorder(RectTransform element, Vector3 screenPos) {
			Vector3 scrSize = new Vector3(Screen.width, Screen.height, 0);
			
			Vector3 cpos = screenPos - scrSize*0.5f;
			cpos.z = 0;
			
			Vector3 dir = cpos;
			dir.Normalize();
			
			Vector3 absDir = new Vector3(Mathf.Abs(dir.x), Mathf.Abs(dir.y), 0);
			
			if (absDir.x > absDir.y) {
				// E.g. on 1920x1080 with screenPos (1920, 810): the offset is (960, 270) and dir
				// is (0.96, 0.27). x is dominant, so x becomes 960 - 32 = 928 for a 64-wide arrow,
				// y becomes 0.27*540 ≈ 146, giving (1888, 686).
				dir.x = dir.x/absDir.x*scrSize.x*0.5f;
				if(Mathf.Sign(dir.x) > 0f){
					dir.x -= element.sizeDelta.x*0.5f;
				}else{
					dir.x += element.sizeDelta.x*0.5f;
				}

				dir.y *= scrSize.y*0.5f;
			}else{
				dir.y = dir.y/absDir.y*scrSize.y*0.5f;
				if(Mathf.Sign(dir.y) > 0f){
					dir.y -= element.sizeDelta.y*0.5f;
				}else{
					dir.y += element.sizeDelta.y*0.5f;
				}
				
				dir.x *= scrSize.x*0.5f;
			}
			
			Vector3 ret = dir + scrSize*0.5f;


			// The sprite is taken to point up, hence the 90° subtraction: an offset straight to
			// the right (0°) gives a -90° roll.
			float desiredAngle = Mathf.Atan2(cpos.y, cpos.x) * Mathf.Rad2Deg; 
			element.rotation = Quaternion.Euler(0f, 0f, desiredAngle - 90f);
			
			return ret;
		}

		/// <summary>
		/// Rebinds only behaviour, motor and rigidbody; sensor, shield and the weapon rows stay as
		/// they were.
		/// </summary>
		public void SetOwner(ShipBehaviour owner) {
			Debug.Log("Setowner to " + owner.name);
			behaviour = owner;
			motor = owner.GetComponent<ShipMotor>();
			rb = motor.rb;
		}

		/// <summary>
		/// Created in Start when not set from the inspector; SetTarget, ClearTarget and
		/// UpdateTarget all work on this list.
		/// </summary>
		public List<Target> targets;

		/// <summary>
		/// Created on first use by AddWeaponTracker; RemoveWeaponTracker finds rows in it by
		/// weapon.
		/// </summary>
		public List<WeaponTrackerGUIBehaviour> weaponTrackers;

		void UpdateTarget() {
			if (targets == null) {
				return;
			}
			foreach (Target t in targets) {
				if (t.targetCursorImage == null) {
					continue;
				}
				// A target that is gone, or back in its pool, is cleared.
				if (t.t == null || !t.t.gameObject.activeInHierarchy) {
					ClearTarget(t);
					return;
				}
				if (this != null) {
					if (behaviour != null) {
						
						float distance = Vector3.Distance(behaviour.transform.position, t.t.position);
						Weapon fastestWeapon = null;
					 	// Picks the mounted weapon with the highest projectile speed. Empty mounts
					 	// and mounts without a weapon are skipped.
					 	for (int i = 0; i < behaviour.ship.weaponMounts.Count; i++) {
							if (behaviour.ship.weaponMounts[i] != null && behaviour.ship.weaponMounts[i].MountedWeapon != null) {
								if (fastestWeapon == null) {
									fastestWeapon = behaviour.ship.weaponMounts[i].MountedWeapon;
								}else{
									if (behaviour.ship.weaponMounts[i].MountedWeapon.projectile.speed > fastestWeapon.projectile.speed) {
										fastestWeapon = behaviour.ship.weaponMounts[i].MountedWeapon;
									}
								}
							}
						}
						// 60 is the fallback speed when no weapon is mounted.
						float bulletSpeed = 60f;
						if (fastestWeapon != null) {
							bulletSpeed = fastestWeapon.projectile.speed;
						}
						// Lead aim: the target is moved along its velocity for the projectile's
						// travel time, distance / bulletSpeed, then taken relative to our own ship. For
						// example, at 600 m with 300 m/s projectiles the travel time is 2 s, so a
						// target crossing at 20 m/s gets its cursor 40 m ahead of it.
						Vector3 shootVector = t.t.position + t.rb.velocity*distance/bulletSpeed - motor.transform.position;
						// Capped at 50 units so the lead point stays near our ship; only its
						// direction matters once it is projected to the screen.
						if (shootVector.magnitude > 50f) {
							shootVector = shootVector.normalized * 50f;
						}
						// The unled offset, capped the same way, places the bars at the target's
						// real direction rather than at the lead point.
						Vector3 unledVector = t.t.position - motor.transform.position;
						if (unledVector.magnitude > 50f) {
							unledVector = unledVector.normalized * 50f;
						}
						Vector3 leadPoint = motor.transform.position + shootVector;
						Vector3 point = t.t.position - Camera.main.transform.position;
						
						// Uses the camera's field of view as the half-angle of the cone: with 60°,
						// cos is 0.5, so any target within 60° of the view direction counts as in
						// front.
						float cone = Mathf.Cos(Mathf.Deg2Rad*Camera.main.fieldOfView);
						Vector3 barScreenPoint = Camera.main.WorldToScreenPoint(motor.transform.position + unledVector);
						if (Vector3.Dot(Camera.main.transform.forward, point.normalized) > cone) {					
							ShowTargetInFront(t);
							t.targetCursorImage.transform.position = Camera.main.WorldToScreenPoint(leadPoint);
							// Health sits 32 px left and shields 32 px right of the target's
							// projected position; each empty background image is placed under its
							// bar.
							t.targetHealthImage.transform.position = barScreenPoint - Vector3.right*32;
							t.targetHealthEmptyImage.transform.position = t.targetHealthImage.transform.position;
							t.targetShieldsImage.transform.position = barScreenPoint + Vector3.right*32;
							t.targetShieldsEmptyImage.transform.position = t.targetShieldsImage.transform.position;

							// Fill amounts are ratios, e.g. 300 hull of 400 fills 0.75 of the bar;
							// a target without a shield shows an empty shield bar.
							t.targetHealthImage.fillAmount = t.ship.GetHull() / t.ship.GetMaxHull();
							if (t.shield != null) {
								t.targetShieldsImage.fillAmount = t.shield.currAmount / t.shield.shield.amount;
							}else{
								t.targetShieldsImage.fillAmount = 0f;
							}
						}else{
							Debug.Log("Target is behind!");
							ShowTargetInFront(t, false);
							// The projected target position is pushed to the screen border to
							// place the arrow.
							t.targetIndicatorOutOfScreen.transform.position = ToScreenBorder(t.targetIndicatorOutOfScreen.rectTransform, Camera.main.WorldToScreenPoint(t.t.position));
						}
					}
				}
	        }
		}

	 	void OnDestroy() {
			// Only the local instance owns the shared HUD, so only it releases the static
			// reference and removes its markers and rows.
			if (isLocalPlayer) {
				local = null;
		        if (speedText != null && healthImg != null) {
		       		// Keeps the speed text in place on screen while it is moved under the health
		       		// image.
		       		speedText.rectTransform.SetParent(healthImg.transform, true);
		     	}
				ClearTargets();
				if (sensor != null) {
					// With the sensor list emptied, ClearSensor finds no match for any row and
					// removes them all.
					sensor.targets.Clear();
					ClearSensor();
				}
			}
		}
		/// <summary>
		/// Removes the sensor rows whose name matches no contact still listed by the sensor. Child
		/// 0 is skipped as the template.
		/// </summary>
		void ClearSensor() {
			List<int> removalList = new List<int>();
			for (int i = 1; i < sensorContent.childCount; i++) {
				bool shouldKeep = false;
				foreach (SensorBehaviour.Target t in sensor.targets) {
					if (t.transform == null) {
						// A contact with a destroyed transform matches nothing, and the search
						// goes on to the next contact.
						shouldKeep = false;
					}else if (t.transform.GetInstanceID().ToString() == sensorContent.GetChild(i).gameObject.name) {
                        shouldKeep = true;
 		               	break;
	                }
				}
				if (!shouldKeep) {
					removalList.Add(i);
				}
			}
			int del = 0;
			// Destroy takes effect at the end of the frame, so the indices stay valid.
			foreach (int i in removalList) {
				Destroy(sensorContent.GetChild(i).gameObject);
				del++;
			}
			if (del > 0) {
				// Restacks the rows only if any were removed.
				OrganizeSensor();
			}
		}

		void OrganizeSensor() {
			for (int i = 1; i < sensorContent.childCount; i++) {
				RectTransform t = (RectTransform)sensorContent.GetChild(i);
				// Row i sits 32 px per row below the template position, e.g. child 3 is 64 px
				// below it.
				t.anchoredPosition = (new Vector2(0f, -32f*(i-1)) + ((RectTransform)sensorItemPrefab.transform).anchoredPosition);
			}
		}

		public void OrganizeWeapons() {
			for (int i = 1; i < weaponsContent.childCount; i++) {
				RectTransform t = (RectTransform)weaponsContent.GetChild(i);
				// Weapon rows use the same 32-pixel spacing from their own template.
				t.anchoredPosition = (new Vector2(0f, -32f*(i-1)) + ((RectTransform)weaponsItemPrefab.transform).anchoredPosition);
			}
		}

		void UpdateSensor() {
			if (sensor == null) {
				return;
			}
			// Rows of contacts the sensor no longer lists are removed first.
			ClearSensor();

			foreach (SensorBehaviour.Target t in sensor.targets) {
				if (t.transform != null && t.transform.gameObject != null) {
					int transformId = t.transform.GetInstanceID();
					// Each row is named by the contact's instance ID (ship IDs shift when a ship is
					// removed). A missing row is created on the first pass,
					// and later passes only refresh its distance text.
					if (sensorItemPrefab.transform.parent.FindChild(transformId.ToString()) == null) {
						GameObject go = GameObject.Instantiate(sensorItemPrefab);
						go.name = transformId.ToString();
						go.transform.SetParent(sensorItemPrefab.transform.parent, false);
						Transform newTarget = t.transform;
												
						// The captured newTarget copy is bound to this row's button, so a click
						// selects that contact and drops all other targets.
						go.GetComponent<Button>().onClick.AddListener(delegate { 
							SetTarget(newTarget, true); 
							} );
					
						
	                    
						go.transform.FindChild("TextL").GetComponent<Text>().text = t.transform.gameObject.name;
						go.SetActive(true);
					}else{
						// Units are picked by size: above 1e10 metres as light years, above 1e7 as
						// megametres, above 1e4 as kilometres, else metres. E.g. 25,000 gives
						// "25km".
						float distance = sensor.GetDistance(t) * 10f;
						if (distance > 10000000000f) {
							sensorItemPrefab.transform.parent.FindChild(transformId.ToString()).FindChild("TextR").GetComponent<Text>().text = string.Format("{0:0.###}ly", VS.VSMath.Math.MetresToLightYear(distance));
						}else if (distance > 10000000f) {
							sensorItemPrefab.transform.parent.FindChild(transformId.ToString()).FindChild("TextR").GetComponent<Text>().text = string.Format("{0:0.##}Mm", distance * 0.000001f);
						}else if (distance > 10000f) {
							sensorItemPrefab.transform.parent.FindChild(transformId.ToString()).FindChild("TextR").GetComponent<Text>().text = string.Format("{0:0.#}km", distance * 0.001f);
						}else{
							sensorItemPrefab.transform.parent.FindChild(transformId.ToString()).FindChild("TextR").GetComponent<Text>().text = string.Format("{0:0.}m", distance);
						}
					}
				}
			}
			OrganizeSensor();
		}

		public void ClearWeapons() {
			Transform holder = weaponsItemPrefab.transform.parent;
			int i = 0;
			for (int n = 0; n < holder.childCount; n++) {
				// Every row except the template is removed. DestroyImmediate detaches the child at
				// once, so n is stepped back to read the child that moved into that slot.
				if (holder.GetChild(n).gameObject != weaponsItemPrefab) {
					// Removed at once, so the rows of the new ship are laid out without the old ones.
					DestroyImmediate(holder.GetChild(n).gameObject);
					n--;
				}
				i++;
			}
			OrganizeWeapons();
		}

		public void InitWeapons(GameObject ship) {
			if (ship == null) {
				return;
			}
			if (behaviour == null) {
				return;
			}
			if (behaviour.ship == null) {
				return;
			}
			for (int i = 0; i < behaviour.ship.weaponMounts.Count; i++) {
				WeaponMount mount = behaviour.ship.weaponMounts[i];
				// behaviour.mounts is read with the same index as the ship's weaponMounts, so the
				// two lists must line up entry for entry.
				WeaponMountShipData mountData = behaviour.mounts[i];
				if (mount.MountedWeapon != null) {
					AddWeaponTracker(mount.MountedWeapon, mountData);
				}
			}
			OrganizeWeapons();
		}

		public void AddWeaponTracker(Weapon weapon, WeaponMountShipData mountData) {
			GameObject go = GameObject.Instantiate(weaponsItemPrefab);
			go.name = weapon.name;
			go.transform.SetParent(weaponsItemPrefab.transform.parent, false);
			// The row label drops the "(Clone)" suffix that instantiated objects get.
			go.transform.FindChild("TextL").GetComponent<Text>().text = weapon.name.Replace("(Clone)", string.Empty);
			Text ammuText = go.transform.FindChild("TextR").GetComponent<Text>();
			// Weapons with no ammo types show no count; others show how much of that ammo the
			// ship's inventory holds.
			if (weapon.ammoUsed.Count == 0) {
				ammuText.text = string.Empty;
			}else{
				ammuText.text = behaviour.inventory.GetAmount<Ammo>(weapon.ammoUsed).ToString();
			}
			go.SetActive(true);

			// The tracker gets the mount data, the weapon and the owning ship from here on.
			WeaponTrackerGUIBehaviour trackerGUI = go.GetComponent<WeaponTrackerGUIBehaviour>();
			trackerGUI.weaponInst = mountData;
			trackerGUI.data = weapon;
			trackerGUI.behaviour = behaviour;

			if (weaponTrackers == null) {
				weaponTrackers = new List<WeaponTrackerGUIBehaviour>();
			}
			weaponTrackers.Add(trackerGUI);
		}	
		
		public void RemoveWeaponTracker(Weapon weapon) {
			
			// All rows for this weapon are collected before they are taken off the list, so each
			// of them can then be destroyed.
			List<WeaponTrackerGUIBehaviour> removalBehaviours = weaponTrackers.FindAll(w => (w.data == weapon));
			weaponTrackers.RemoveAll(w => (w.data == weapon));
			
			Debug.Log("having to delete " + removalBehaviours.Count + " trackers.");
			while (removalBehaviours.Count > 0) {
				// Rows whose object is already gone are just dropped from the removal list.
				if (removalBehaviours[0] != null) {
					DestroyImmediate(removalBehaviours[0].gameObject);
				}
				removalBehaviours.RemoveAt(0);
			}
		}

		 void Start() {
			if (targets == null) {
				targets = new List<Target>();
			}
		}

		void UpdateHealth() {
			// The bar is inset equally from both sides by (1 - hull/maxHull) * half its width.
			// E.g. 75 of 100 hull and width 200 gives 25 on each side, leaving 150. Without a ship
			// the inset is half the width, leaving no bar.
			float adjust = 0.5f*healthImgWidth;
			if (behaviour != null) {
				adjust = (1 - behaviour.GetHull()/behaviour.GetMaxHull())*0.5f*healthImgWidth;
			}
			healthImg.rectTransform.offsetMin = new Vector2(adjust,8f);
			healthImg.rectTransform.offsetMax = new Vector2(-adjust,24f);
			if (behaviour == null) {
				// Without a ship, the current is shown as 0 and the maximum after the '/' is kept
				// from the old text.
				healthText.text = "0/" + healthText.text.Split('/')[1];
			}else{
				healthText.text = string.Format("{0:0.}/{1:0.}", behaviour.GetHull(), behaviour.GetMaxHull());
			}
		}

		void UpdateShields() {
			float adjust = 0.5f*healthImgWidth;
			if (shield != null) {
				// Same inset formula, using the shield's current and maximum amounts; the bar sits
				// in the band from 24 to 40.
				adjust = (1 - (shield.currAmount / shield.shield.amount))*0.5f*healthImgWidth;
			}
			shieldsImg.rectTransform.offsetMin = new Vector2(adjust,24f);
			shieldsImg.rectTransform.offsetMax = new Vector2(-adjust,40f);
			if (shield == null) {
				shieldsText.text = "0/" + shieldsText.text.Split('/')[1];
			}else{
				shieldsText.text = string.Format("{0:0.}/{1:0.}", shield.currAmount, shield.shield.amount);
			}
		}

		void UpdatePower() {
			float adjust = 0.5f*healthImgWidth;
			if (behaviour != null) {
				// Same inset formula for current power against the power core's amount, in the
				// band from 40 to 56.
				adjust = (1 - (behaviour.currPower / behaviour.powerCore.amount))*0.5f*healthImgWidth;
			}
			powerImg.rectTransform.offsetMin = new Vector2(adjust,40f);
			powerImg.rectTransform.offsetMax = new Vector2(-adjust,56f);
			if (behaviour != null) {
				powerText.text = string.Format("{0:0.}/{1:0.}", behaviour.currPower, behaviour.powerCore.amount);
			}else{
				powerText.text = "0/" + powerText.text.Split('/')[1];
			}
		}

		IEnumerator FadeCGIn(CanvasGroup cg, float speed = 1f) {
			// Raycasts stay blocked until the fade ends. Update uses blocksRaycasts on the respawn
			// message to tell that it is fully shown.
			cg.blocksRaycasts = false;
			cg.alpha = 0f;
			while (cg.alpha < 1f) {
				yield return new WaitForEndOfFrame();
				// At speed 1 the fade takes about one second.
				cg.alpha += Time.deltaTime*speed;
			}
			cg.alpha = 1f;
			cg.blocksRaycasts = true;
		}

		IEnumerator FadeCGOut(CanvasGroup cg, float speed = 1f) {
			// Raycasts stay off after a fade-out, so a hidden respawn message no longer lets a
			// click respawn.
			cg.blocksRaycasts = false;
			cg.alpha = 1f;
			while (cg.alpha > 0f) {
				yield return new WaitForEndOfFrame();
				cg.alpha -= Time.deltaTime*speed;
			}
			cg.alpha = 0f;
		}

		public void ShowRespawnMessage(bool show) {
			if (show) {
				StartCoroutine(FadeCGIn(rspwnMsgCG));
			}else{
				StartCoroutine(FadeCGOut(rspwnMsgCG));
			}
		}

		public void ShowCanvasGroup(CanvasGroup cg, bool show) {
			if (show) {
				StartCoroutine(FadeCGIn(cg));
			}else{
				StartCoroutine(FadeCGOut(cg));
			}
		}

		void FixedUpdate() {
			speedConv = Velocity.GetSpeedUnitConversion(speedUnit);
			if (rb != null) {

				float spd = rb.velocity.magnitude;
				if (spd < 0.01f && spd > 0.1f) {
					spd = 0f;
				}

				if (spd >= 1000f) {
	                // At 1000 m/s and above, the speed is shown as a percentage of the HDS
	                // constant instead of in speedUnit.
	                speedText.text = string.Format("{0:0.00%} HDS", (spd / VS.VSMath.Math.HDS * 10d));
            	}else{
					speedText.text = (spd * speedConv.modFromMetresPerSecond).ToString("0.0") + " " + speedConv.symbol;
				}
			}else{
				speedText.text = "0 " + speedConv.symbol;
			}
			// The sensor list is refreshed every physics step, so contacts come and go at that
			// rate.
			UpdateSensor();
        }

		/// <summary>
		/// Runs a FixedUpdate pass at once, refreshing speed and sensor rows without waiting for
		/// the next physics step.
		/// </summary>
		public void ForceUpdate() {
			FixedUpdate();
		}

		
		 void Update() {
			if (Player.local == null) {
				return;
			}
			// A click respawns only when the ship is gone and the respawn message has fully faded
			// in.
			if (Player.local.ship == null && rspwnMsgCG.blocksRaycasts) {
				if (Input.GetMouseButtonDown(0)) {
					Player.local.Respawn();
				}
			}
			UpdateTarget();
		}
		
	}
}
