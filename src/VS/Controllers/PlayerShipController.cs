/*
 * Turns the local player's input into ship control each frame: thrust, steering or angular
 * compensation, mode toggles, hyperdrive, camera zoom and field of view, a cursor that changes
 * over the first UI target, and weapon fire. Weapons aim at the mouse point or, when the cursor is
 * on that target, at a lead point from GetIdealAim. The mode flags are shared by ToggleBattleMode,
 * ToggleHyperdrive and Update, which reads them to choose the motor helpers. Awake removes the
 * component from objects that aren't the local player. The network serialization overrides write
 * and read nothing.
 */
using UnityEngine;
using VS.Metrics;
using VS.Ships;
using VS.VSMath;
using VS.UI.Windows;
using UnityEngine.Networking;

namespace VS.Controllers {
    public class PlayerShipController : NetworkBehaviour {
        public ShipBehaviour behaviour;
        public ShipMotor motor;

        /// <summary>
        /// Toggling battle mode sets the other three flags to its own value; hyperdrive charging
        /// and the mode buttons in Update change them separately.
        /// </summary>
        public bool inertiaCompensatorEnabled;
        public bool angularCompensatorEnabled;
        public bool freeModeEnabled;
        public bool battleModeEnabled;

        /// <summary>
        /// Built late in Update but passed to Thrust early in it, so thrust uses the previous
        /// frame's input.
        /// </summary>
        Vector3 moveDir;
        Vector2 screenCenter;

        public static PlayerShipController local;

        /// <summary>
        /// Half-width in pixels of the square around the target cursor image where the mouse counts
        /// as on target; 25 gives a 50-pixel square.
        /// </summary>
        public float shootReticulePixelTolerance = 25f;

        /// <summary>
        /// Only the local player's copy keeps this component and becomes local; on other objects it
        /// is destroyed and local keeps its old value.
        /// </summary>
        private void Awake() {
            if (!isLocalPlayer) {
                Debug.LogWarning("Controlling non-local-player gameObject!");
                Destroy(this);
                return;
            }
            local = this;
        }

        void Start() {
            screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // With battleModeEnabled left false in the inspector, this switches battle mode and
            // all assists on at start.
            ToggleBattleMode();
        }

        /// <summary>
        /// Copies the new battle state to free mode, both compensators and the motor's speed-limit
        /// flag; the custom limit is recalculated only when entering battle mode.
        /// </summary>
        void ToggleBattleMode() {
            battleModeEnabled = !battleModeEnabled;
            freeModeEnabled = battleModeEnabled;
            angularCompensatorEnabled = battleModeEnabled;
            inertiaCompensatorEnabled = battleModeEnabled;
            motor.useCustomSpeedLimit = battleModeEnabled;
            if (battleModeEnabled)
                motor.CalcCustomSpeedLimit();
        }
        /// <summary>
        /// Starts charging only when neither charging nor in hyperdrive, otherwise stops both; the
        /// charge resets to zero either way. Charging turns the angular compensator on and free
        /// mode and inertia compensation off; stopping reverses that.
        /// </summary>
        public void ToggleHyperdrive() {
            behaviour.chargingHyperdrive = !(behaviour.chargingHyperdrive || motor.hyperdrive);
            behaviour.hyperdriveCharge = 0;
            motor.hyperdrive = false;
            angularCompensatorEnabled = behaviour.chargingHyperdrive;
            behaviour.chargingHyperdrive = behaviour.chargingHyperdrive;
            freeModeEnabled = !behaviour.chargingHyperdrive;
            inertiaCompensatorEnabled = !behaviour.chargingHyperdrive;
        }

        void FixedUpdate() {

        }

        /// <summary>
        /// With no argument the root is left as it is and only its descendants change; any
        /// descendant on a layer below 5 moves to layer 2, the built-in Ignore Raycast layer, which
        /// the shot mask below excludes.
        /// </summary>
        void SwitchIgnoreRaycast(Transform t = null) {
            if (t == null)
                t = transform;
            else if (t.gameObject.layer < 5)
                t.gameObject.layer = 2;

            for (int i = 0; i < t.childCount; i++) {
                SwitchIgnoreRaycast(t.GetChild(i));
            }
        }

        /// <summary>
        /// Does nothing until the motor has a rigidbody; the motor.hyperdrive test below splits
        /// normal flight from hyperdrive, where the only input handled is leaving it.
        /// </summary>
        void Update() {
            if (motor.rb == null)
                return;

            if (!motor.hyperdrive) {
                motor.Thrust(moveDir);
            }

            // Widens with speed as a fraction of light speed, adding v·10000/C·120 degrees to 60;
            // about 14990 m/s gives 120 and 29979 m/s reaches the 180 clamp.
            double fov = (60 + motor.rb.velocity.magnitude * 10000f / Math.C * 120.0);
            Camera.main.fieldOfView = Mathf.Clamp((float)fov, 60f, 180f);

            if (!motor.hyperdrive) {
                // Axes map to x (Horizontal), y (Jump) and z (Vertical); the compensator and
                // KeepForward may then change the vector in place.
                moveDir = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Jump"), Input.GetAxis("Vertical"));

                if (inertiaCompensatorEnabled)
                    motor.InertiaCompensator(ref moveDir);

                if (battleModeEnabled)
                    motor.KeepForward(ref moveDir);

                if (freeModeEnabled && !angularCompensatorEnabled) {
                    // Mouse offset from screen centre, divided by half the screen size, gives
                    // pitch and yaw in roughly -1..1; on 1920×1080 a cursor at (1440, 540) gives
                    // yaw 0.5 and pitch 0.
                    Vector3 dir = new Vector3(-(Input.mousePosition.y - screenCenter.y) / screenCenter.y, (Input.mousePosition.x - screenCenter.x) / screenCenter.x, Input.GetAxis("Roll"));
                    motor.Turn(dir);
                }
                else if (angularCompensatorEnabled)
                    motor.AngularCompensator();

                // Shift+V cycles the speed unit m/s → mph → km/h → m/s.
                if (Input.GetKeyDown(KeyCode.V) && Input.GetKey(KeyCode.LeftShift))
                    switch (PlayerShipUI.local.speedUnit) {
                        case SpeedUnit.MetresPerSecond:
                            PlayerShipUI.local.speedUnit = SpeedUnit.MilesPerHour;
                            break;
                        case SpeedUnit.MilesPerHour:
                            PlayerShipUI.local.speedUnit = SpeedUnit.KilometresPerHour;
                            break;
                        case SpeedUnit.KilometresPerHour:
                            PlayerShipUI.local.speedUnit = SpeedUnit.MetresPerSecond;
                            break;
                    }

                if (Input.GetButtonDown("IntertiaCompensator"))
                    inertiaCompensatorEnabled = !inertiaCompensatorEnabled;

                // FreeMode toggles only without Ctrl and sets the angular compensator opposite to
                // it; BattleMode below needs Ctrl.
                if (Input.GetButtonDown("FreeMode") && !Input.GetKey(KeyCode.LeftControl)) {
                    freeModeEnabled = !freeModeEnabled;
                    angularCompensatorEnabled = !freeModeEnabled;
                }

                if (Input.GetButtonDown("BattleMode") && Input.GetKey(KeyCode.LeftControl)) {
                    ToggleBattleMode();
                }

                // Holding Shift while thrusting forward lifts the custom speed limit; releasing
                // Shift restores it, in battle mode also when no longer thrusting forward.
                if (Input.GetAxis("Vertical") > 0 && Input.GetKeyDown(KeyCode.LeftShift))
                    motor.useCustomSpeedLimit = false;
                if (Input.GetAxis("Vertical") > 0 && Input.GetKeyUp(KeyCode.LeftShift))
                    motor.useCustomSpeedLimit = true;
                if (!motor.useCustomSpeedLimit && battleModeEnabled && Input.GetKeyUp(KeyCode.LeftShift))
                    motor.useCustomSpeedLimit = true;

                SwitchIgnoreRaycast();
                // The aim point defaults to 1000 units from the camera along the mouse ray and
                // becomes the hit point when the ray meets something outside the masked layers.
                Vector3 shootDir = Camera.main.ScreenPointToRay(Input.mousePosition).direction * 1000 + Camera.main.transform.position;
                RaycastHit rh;
                LayerMask mask = ~((1 << LayerMask.NameToLayer("LocalPlayer")) | (1 << LayerMask.NameToLayer("Unhittable")) | (1 << LayerMask.NameToLayer("Shield")) | (1 << 2) | (1 << LayerMask.NameToLayer("Clickable")));
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rh, 1000f, mask)) {
                    shootDir = rh.point;
                }
                SwitchIgnoreRaycast();
                Vector2 screenPos = Vector2.zero;
                Vector3 screenCursorPos = Input.mousePosition;

                if (PlayerShipUI.local.targets == null)
                    Debug.LogError("LOCAL TARGETS PSUI is NULL!");

                // The cursor changes only while no VSWindow is open; the enemy cursor shows while
                // the mouse is inside the tolerance square around the first target's cursor image.
                if (VSWindow.current == null) {
                    if (PlayerShipUI.local.targets.Count > 0) {
                        if (PlayerShipUI.local.targets[0] != null && PlayerShipUI.local.targets[0].targetCursorImage != null) {
                            screenPos = PlayerShipUI.local.targets[0].targetCursorImage.transform.position;
                            if (screenCursorPos.x > screenPos.x - shootReticulePixelTolerance && screenCursorPos.x < screenPos.x + shootReticulePixelTolerance && screenCursorPos.y > screenPos.y - shootReticulePixelTolerance && screenCursorPos.y < screenPos.y + shootReticulePixelTolerance) {
                                Cursor.SetCursor(Player.local.cursors.enemy, Player.local.cursorCenter, CursorMode.Auto);
                            }
                            else {
                                Cursor.SetCursor(Player.local.cursors.neutral, Player.local.cursorCenter, CursorMode.Auto);
                            }
                        }
                    }
                    else {
                        Cursor.SetCursor(Player.local.cursors.neutral, Player.local.cursorCenter, CursorMode.Auto);
                    }
                }

                // target stays null with no UI target and is passed as null to TryShootWeapon
                // below.
                PlayerShipUI.Target targ = null;
                Transform target = null;
                if (PlayerShipUI.local.targets.Count > 0) {
                    targ = PlayerShipUI.local.targets[0];
                    target = targ.t;
                }


                // Targeting needs a target: with none, screenPos stays zero and a cursor near the
                // bottom-left screen corner would otherwise count.
                bool isTargeting = targ != null && (screenCursorPos.x > screenPos.x - shootReticulePixelTolerance && screenCursorPos.x < screenPos.x + shootReticulePixelTolerance && screenCursorPos.y > screenPos.y - shootReticulePixelTolerance && screenCursorPos.y < screenPos.y + shootReticulePixelTolerance);

                // Right mouse on target fires each mounted weapon at its own lead point, computed
                // from its projectile speed; otherwise all weapons fire at the aim point.
                if (Input.GetMouseButton(1)) {
                    if (PlayerShipUI.local.targets.Count > 0) {
                        if (isTargeting) {
                            for (int i = 0; i < behaviour.ship.weaponMounts.Count; i++) {
                                if (behaviour.ship.weaponMounts[i].MountedComponent != null) {
                                    behaviour.TryShootWeapon(i, ShipBehaviour.GetIdealAim(behaviour.transform, targ.t, targ.rb, behaviour.ship.weaponMounts[i].GetWeapon().projectile.speed), PlayerShipUI.local.targets[0].t);
                                }
                            }
                        }
                        else {
                            behaviour.ShootAllWeapons(shootDir);
                        }
                    }
                    else {
                        behaviour.ShootAllWeapons(shootDir);
                    }
                }
                // Holding the key slot positions after Alpha1 fires that slot, for at most the
                // first ten mounts; slot 0 uses 1, slot 2 uses 3.
                for (int keyCount = Mathf.Clamp(behaviour.ship.weaponMounts.Count, 0, 10), slot = 0; slot < keyCount; slot++) {
                    if (Input.GetKey((KeyCode)(slot + (int)KeyCode.Alpha1))) {
                        if (isTargeting) {
                            behaviour.TryShootWeapon(slot, ShipBehaviour.GetIdealAim(behaviour.transform, targ.t, targ.rb, behaviour.ship.weaponMounts[slot].GetWeapon().projectile.speed), target);
                        }
                        else {
                            behaviour.TryShootWeapon(slot, shootDir, target);
                        }
                    }
                }
                if (Input.GetButtonDown("Hyperdrive"))
                    ToggleHyperdrive();
                // The first sensor contact becomes the UI target.
                if (Input.GetButtonDown("SelectFirstTarget")) {
                    if (behaviour.sensor.targets.Count > 0)
                        PlayerShipUI.local.SetTarget(behaviour.sensor.targets[0].transform, true);
                }
                // K deals 1000000000 damage to the first UI target, or 50 to the own ship when
                // there is no target.
                if (Input.GetKeyDown(KeyCode.K)) {
                    if (PlayerShipUI.local.targets.Count > 0)
                        PlayerShipUI.local.targets[0].ship.Damage(behaviour, null, null, 1000000000, true);
                    else
                        behaviour.Damage(behaviour, null, null, 50, false);
                }
            }
            else if (Input.GetAxis("Vertical") < 0 || Input.GetButtonDown("Hyperdrive")) {
                // Because motor.hyperdrive is set here, ToggleHyperdrive ends both charging and
                // hyperdrive.
                ToggleHyperdrive();
            }

            //zoom camera
            if (Input.mouseScrollDelta.y != 0) {
                // Each scroll step up lowers zoomFactor by 0.03; each step down raises it by the
                // same amount.
                SmoothFollow.inst.zoomFactor -= Input.mouseScrollDelta.y * 0.03f;
            }

            // Ctrl+K deals float.MaxValue damage to the UI's ship with itself as source; outside
            // hyperdrive the plain K branch above also runs in that frame.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.K)) {
                PlayerShipUI.local.behaviour.Damage(PlayerShipUI.local.behaviour, null, null, float.MaxValue, true);
            }
        }

        void UNetVersion() {

        }

        /// <summary>
        /// Writes nothing and returns false, so this behaviour adds no sync data; OnDeserialize
        /// reads nothing to match.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
            bool hasData = default(bool);
            return hasData;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState) {

        }
    }
}
