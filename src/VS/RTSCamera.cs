/*
 * Drives a top-down strategy camera for the local player and turns mouse and key input into ship
 * selection and attack orders. Each Update records the mouse delta, refreshes which on-screen
 * ships sit inside the drag box, then runs MouseInput, which pans first, and KeyInput. FixedUpdate
 * eases the drawn anchor and zoom toward the targets that input sets and places the camera. Clicks
 * and boxes set the owner and targets of PlayerShipUI.local, and right-click orders add
 * DefaultShipAIController targets to the selected ships. Ships report their visibility through
 * AddOnScreen and RemoveOnScreen, which fill the list that box and double-click selection scan.
 */
using UnityEngine;
using System.Collections.Generic;
using VS.UI.Windows;
using VS.AI.Ships;

namespace VS
{
    public class RTSCamera : MonoBehaviour
    {

        /// <summary>
        /// Set in Start only by the local player's instance, so other code reaches that player's
        /// camera through it.
        /// </summary>
        public static RTSCamera inst;

        [Tooltip("How far off the screen borders the mouse has to be before panning.")]
        public float panningTolerance;
        [Tooltip("How Quiz your panning is.")]
        public float panningSensivity;
        /// <summary>
        /// Point the camera looks at as drawn; FixedUpdate moves it toward actualAnchor each step
        /// instead of input setting it directly.
        /// </summary>
        public Vector3 anchor;
        /// <summary>
        /// Built from offset in Start and turned by middle-mouse drag; in orbit mode its forward
        /// vector times zoom gives the camera position relative to anchor.
        /// </summary>
        public Quaternion offsetRotation;
        public Transform trackedObject;
        /// <summary>
        /// While true, the anchor follows trackedObject and edge panning is off; T sets it, and
        /// Space panning or running out of targets clears it.
        /// </summary>
        private bool tracking;
        public bool followTrackedRotation;
        /// <summary>
        /// Filled only through AddOnScreen and RemoveOnScreen, without duplicates; box and
        /// double-click selection scan this list, not the whole scene.
        /// </summary>
        public List<VS.Ships.ShipBehaviour> unitsOnScreen;
        /// <summary>
        /// Ships whose screen position lies strictly inside the current drag box; updated each
        /// frame while a box is active and cleared once it ends.
        /// </summary>
        public List<VS.Ships.ShipBehaviour> unitsInSelectBox;

        public GameObject selectionBox;

        /// <summary>
        /// Targets that input changes: actualZoom by the scroll wheel, clamped to 1..50, and
        /// actualAnchor by panning or tracking.
        /// </summary>
        float actualZoom;
        Vector3 actualAnchor;

        [Tooltip("How quick you have to click for a double click.")]
        public float doubleClickCatchTime = 0.25f;
        /// <summary>
        /// Normalized (0, 1, 0.5), about (0, 0.894, 0.447); at zoom 10 the orbit camera sits at
        /// anchor + (0, 8.94, 4.47).
        /// </summary>
        public Vector3 offset = new Vector3(0f, 1f, .5f).normalized;
        public float zoom = 10f;

        Vector3 mousePos;
        Vector3 lastMousePos;
        /// <summary>
        /// Pixel movement since the previous frame, used by Space-drag panning and middle-mouse
        /// rotation.
        /// </summary>
        Vector3 mouseDelta;

        bool boxSelectingLeft;
        bool boxSelectingRight;
        /// <summary>
        /// Raw drag corners with y flipped to top-down GUI coordinates; boxStart and boxFinish hold
        /// the same corners reordered into top-left and bottom-right.
        /// </summary>
        Vector3 boxStartPointer;
        Vector3 boxFinishPointer;

        Vector3 boxStart;
        Vector3 boxFinish;
        Vector3 boxSize;

        /// <summary>
        /// Time.time of the last left click that did not complete a double click; set to 0 after
        /// one so a third quick click starts a new pair.
        /// </summary>
        float lastClickTimeLeft;
        float lastClickTimeRight;
        bool doubleClickLeft;
        bool doubleClickRight;

        public bool disableMousePanning = false;

        void Start()
        {
            // The camera sits under the Player object; a non-local player's copy removes this
            // component and returns, so it never reads input or sets inst.
            if(!transform.parent.GetComponent<Player>().isLocalPlayer)
            {
                Destroy(this);
                return;
            }

            // Seeding the targets from the inspector values keeps the first FixedUpdate lerp from
            // pulling the camera away from its initial anchor and zoom.
            offsetRotation = Quaternion.LookRotation(offset);
            actualZoom = zoom;
            actualAnchor = anchor;
            inst = this;
        }

        /// <summary>
        /// Changes only the targets actualAnchor, actualZoom and offsetRotation; FixedUpdate
        /// applies the first two smoothly.
        /// </summary>
        void Panning()
        {
            if (Input.GetKey(KeyCode.Space))
            {
                // Screen x maps to world x and screen y to world z; the vector is turned by the
                // camera rotation, flattened and normalized, so drag speed sets only the
                // direction. Zero delta normalizes to zero and moves nothing.
                Vector3 delta = new Vector3(mouseDelta.x, 0f, mouseDelta.y);
                delta = transform.rotation * delta;
                delta.y = 0f;
                delta.Normalize();

                // The anchor moves against the drag by zoom times 0.05 times sensitivity per
                // frame; zoom 10 and sensitivity 2 give 1 unit.
                actualAnchor -= delta * zoom * 0.05f * panningSensivity;

                // Manual panning releases the tracked object and stops tracking, otherwise
                // FixedUpdate would track the first target again and snap actualAnchor back to it.
                trackedObject = null;
                tracking = false;
            }

            // Edge panning uses world axes, not camera-relative ones, scaled by zoom and time:
            // sensitivity 1 and zoom 10 move 20 units per second. Each edge is tested separately,
            // so a corner moves on both axes.
            if (!tracking && !disableMousePanning)
            {
                if (Input.mousePosition.x < panningTolerance)
                {
                    actualAnchor += Vector3.right * panningSensivity * Time.deltaTime * 2f * zoom;
                }
                if (Input.mousePosition.x > Screen.width - panningTolerance)
                {
                    actualAnchor += Vector3.left * panningSensivity * Time.deltaTime * 2f * zoom;
                }
                if (Input.mousePosition.y < panningTolerance)
                {
                    actualAnchor += Vector3.forward * panningSensivity * Time.deltaTime * 2f * zoom;
                }
                if (Input.mousePosition.y > Screen.height - panningTolerance)
                {
                    actualAnchor += Vector3.back * panningSensivity * Time.deltaTime * 2f * zoom;
                }
            }
            if(Input.GetMouseButton(2))
            {
                // Adds half the pixel delta, in degrees, to pitch from vertical motion and to yaw
                // from horizontal motion.
                offsetRotation.eulerAngles += new Vector3(mouseDelta.y, mouseDelta.x, 0f) * 0.5f;
            }
            // Each scroll step changes the target zoom by one unit; the clamp keeps the camera 1
            // to 50 units from the anchor.
            actualZoom -= Input.mouseScrollDelta.y;
            actualZoom = Mathf.Clamp(actualZoom, 1f, 50f);
        }

        public void Init()
        {
            // Called by SmoothFollow when switching back; the camera points straight down until
            // FixedUpdate's LookAt or rotation lerp sets it again.
            transform.rotation = Quaternion.LookRotation(Vector3.down);
        }

        void Update()
        {
            // Runs first so Panning and MouseInput see this frame's delta.
            lastMousePos = mousePos;
            mousePos = Input.mousePosition;
            mouseDelta = mousePos - lastMousePos;

            // Runs before MouseInput, so it tests last frame's box corners; a box started this
            // frame is checked from the next frame on.
            UpdateUnitsOnScreen();

            MouseInput();
            KeyInput();
        }

        void UpdateUnitsOnScreen()
        {
            
            if (boxSelectingLeft || boxSelectingRight)
            {
                for (int i = 0; i < unitsOnScreen.Count; i++)
                {
                    
                    var ship = unitsOnScreen[i];
                    
                    // Add units that entered the box, remove those that left it
                    if (!unitsInSelectBox.Contains(ship))
                    {
                        // Bounds are strict, and screenPos counts y from the bottom, so it is
                        // flipped to match the top-down box. Example: Screen.height 1080, ship y
                        // 700 becomes 380, inside a box spanning y 300..500.
                        if(ship.screenPos.x > boxStart.x && ship.screenPos.x < boxFinish.x
                            && Screen.height - ship.screenPos.y > boxStart.y && Screen.height - ship.screenPos.y < boxFinish.y)
                        {
                            unitsInSelectBox.Add(ship);
                        }
                    }
                    else if(!(ship.screenPos.x > boxStart.x) || !(ship.screenPos.x < boxFinish.x)
                        || !(Screen.height - ship.screenPos.y > boxStart.y) || !(Screen.height - ship.screenPos.y < boxFinish.y))
                    {
                        // The removal test is the negation of the inclusion test, so a ship
                        // exactly on a box edge counts as outside.
                        unitsInSelectBox.Remove(ship);
                    }
                    
                }
            }
            else
            {
                if(unitsInSelectBox.Count > 0)
                {
                    unitsInSelectBox.Clear();
                }
            }
            
        }

        void KeyInput()
        {
            // Switch between RTS and Racing camera
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C))
            {
                // Hands control to the SmoothFollow component on the same object; its own Shift+C
                // re-enables this script and calls Init.
                var racecam = GetComponent<SmoothFollow>();
                racecam.enabled = true;
                this.enabled = false; // disable the RTSCamera script
            }

            if(Input.GetKeyDown(KeyCode.T))
            {
                // Holding Shift on the T press also turns on rotation following. Tracking stops
                // when there is no target, the first target is already tracked or its transform is
                // null; otherwise that target is tracked and made the UI owner.
                followTrackedRotation = Input.GetKey(KeyCode.LeftShift);
                if(Ships.PlayerShipUI.local.targets.Count == 0 || Ships.PlayerShipUI.local.targets[0].t == trackedObject || Ships.PlayerShipUI.local.targets[0].t == null)
                {
                    trackedObject = null;
                    tracking = false;
                }
                else
                {
                    tracking = true;
                    trackedObject = Ships.PlayerShipUI.local.targets[0].t;
                    Ships.PlayerShipUI.local.SetOwner(trackedObject.GetComponent<Ships.ShipBehaviour>());
                }
                
            }

            if(Input.GetKeyDown(KeyCode.F2))
            {
                Ships.ShipSelectionDialog.inst.ToggleShow();
            }

            if(trackedObject != null)
            {
                // R toggles rotation following only while an object is tracked.
                if(Input.GetKeyDown(KeyCode.R))
                {
                    followTrackedRotation = !followTrackedRotation;
                }
            }
            
        }

        bool SelectUnitDown()
    {
        // Casts up to 100 units on the Clickable layer and reports whether any hit belongs to a
        // ship; MouseInput uses it to skip starting a box when a press lands on a ship.
        int clickableLayer = 1 << LayerMask.NameToLayer("Clickable");
        RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100f, clickableLayer);
            foreach (RaycastHit hit in hits)
            {
                VS.Ships.ShipBehaviour sb = VS.Weapons.ProjectileBehaviour.GetOwningShip(hit.transform).GetComponent<VS.Ships.ShipBehaviour>();
                if (sb != null)
                {
                    return true;
                }
            }
            return false;
    }
        void SelectUnitUp()
        {
            // On release, the first ship among the hits becomes the UI owner and target;
            // SetTarget's second argument is true without Left Shift and false with it.
            int clickableLayer = 1 << LayerMask.NameToLayer("Clickable");
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100f, clickableLayer);

            foreach (RaycastHit hit in hits)
            {
                // found a ship
                VS.Ships.ShipBehaviour sb = VS.Weapons.ProjectileBehaviour.GetOwningShip(hit.transform).GetComponent<VS.Ships.ShipBehaviour>();
                if (sb != null)
                {
                    
                    if (VS.Ships.PlayerShipUI.local != null)
                    {
                        VS.Ships.PlayerShipUI.local.SetOwner(sb);
                        VS.Ships.PlayerShipUI.local.SetTarget(sb.transform, !Input.GetKey(KeyCode.LeftShift));
                        VS.Ships.PlayerShipUI.local.InitFor(sb.gameObject);
                    }
                    // Only the first ship found is used; RaycastAll does not return hits sorted by
                    // distance.
                    break;
                }
            }
        }

        void SelectAllUnitsOfType()
        {
            
            // Selects the ship under the cursor like a single click, then adds every on-screen
            // ship with the same ship.name as a target without clearing.
            Debug.Log("DOUBLE CLICK SELECT!");
            
            int clickableLayer = 1 << LayerMask.NameToLayer("Clickable");
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100f, clickableLayer);

            foreach (RaycastHit hit in hits)
            {
                // found a ship
                VS.Ships.ShipBehaviour sb = VS.Weapons.ProjectileBehaviour.GetOwningShip(hit.transform).GetComponent<VS.Ships.ShipBehaviour>();
                if (sb != null)
                {
                    
                    // Let player have his units info in the player UI
                    if(VS.Ships.PlayerShipUI.local != null)
                    {
                        VS.Ships.PlayerShipUI.local.SetOwner(sb);
                        VS.Ships.PlayerShipUI.local.SetTarget(sb.transform, !Input.GetKey(KeyCode.LeftShift));
                        VS.Ships.PlayerShipUI.local.InitFor(sb.gameObject);

                        // make all friendly units of that type have that unit as a target
                        foreach(var unit in unitsOnScreen)
                        {
                            // Matching compares ship.name only.
                            if(unit.ship.name == sb.ship.name)
                            {
                                
                                VS.Ships.PlayerShipUI.local.SetTarget(unit.transform, false);
                                
                            }
                        }
                        
                    }
                    
                    break;
                }
            }
        }
        
        void MouseInput()
        {
            // Panning runs before the window check, so the camera still pans and zooms while a
            // window is open, while clicks and boxes are ignored.
            Panning();

            if (VSWindow.current != null) return;

            // The press handled in an earlier frame decided doubleClickLeft, so a release after a
            // double-click press runs group selection and any other release a single selection.
            if (Input.GetMouseButtonUp(0))
            {
                if (doubleClickLeft)
                {
                    SelectAllUnitsOfType();
                } else
                {
                    SelectUnitUp();
                }
                
            }

            if (Input.GetMouseButtonDown(0)) // left mouse button down
            {
                
                // Example: catch time 0.25, previous click at 3.00, this one at 3.20: 0.20 < 0.25,
                // a double click; lastClickTimeLeft becomes 0, so a click at 3.30 is single.
                if (Time.time - lastClickTimeLeft < doubleClickCatchTime)
                {
                    doubleClickLeft = true;
                    lastClickTimeLeft = 0f;
                }
                else
                {
                    lastClickTimeLeft = Time.time;
                    doubleClickLeft = false;
                }
                
                // A single press that misses every ship starts a left box; its release runs
                // SelectUnitUp and then FinishBoxSelection in the same frame.
                if (!doubleClickLeft && !SelectUnitDown()) {
                    StartBoxSelection(true);
                }
                
            }

            // Box selecting
            if (boxSelectingLeft || boxSelectingRight)
            {
                UpdateBoxSelection();
            }

            if (boxSelectingLeft && Input.GetMouseButtonUp(0))
            {
                FinishBoxSelection();
            }
            if (boxSelectingRight && Input.GetMouseButtonUp(1))
            {
                FinishBoxSelection();
            }

            if (Input.GetMouseButtonDown(1)) // right mouse button down
            {
                
                // Double click right
                if (Time.time - lastClickTimeRight > doubleClickCatchTime)
                {
                    
                    doubleClickRight = true;
                }
                else
                {
                    lastClickTimeRight = Time.time;
                }

                int clickableLayer = 1 << LayerMask.NameToLayer("Clickable");
                // If ships are selected and the cursor is over a ship, each selected ship whose
                // faction that ship is hostile toward gets it as an attack target, replacing its
                // AI targets unless Left Shift is held.
                RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100f, clickableLayer);
                bool foundShip = false;

                // check if player is doing an attack command on an enemy ship
                if (VS.Ships.PlayerShipUI.local.targets.Count > 0)
                {
                    foreach (RaycastHit hit in hits)
                    {
                        VS.Ships.ShipBehaviour sb = VS.Weapons.ProjectileBehaviour.GetOwningShip(hit.transform).GetComponent<VS.Ships.ShipBehaviour>();
                        if (sb != null)
                        {
                            
                            // Attack the thing under mouse cursor
                            foreach(var target in VS.Ships.PlayerShipUI.local.targets)
                            {
                                if (sb.faction.isHostileTowards(target.ship.faction))
                                {
                                    DefaultShipAIController.Target attackTarget = new DefaultShipAIController.Target(sb.transform, true);
                                    if(!Input.GetKey(KeyCode.LeftShift)) target.ship.GetComponent<DefaultShipAIController>().targets.Clear();
                                    target.ship.GetComponent<DefaultShipAIController>().targets.Add(attackTarget);
                                    // foundShip is set only if at least one selected ship got the
                                    // order; otherwise an attack box starts.
                                    foundShip = true;
                                }
                            }
                            // Only the first ship among the hits is ordered against.
                            break;
                        }
                    }
                }
                
                if(!foundShip)
                {
                    StartBoxSelection(false);
                }
            }
        }

        void StartBoxSelection(bool left)
        {
            // Both pointers start at the cursor, so the box starts with zero size; the corners are
            // reset because UpdateBoxSelection leaves them unchanged when the drag has zero width
            // or height.
            boxStart = Vector3.zero;
            boxFinish = Vector3.zero;

            boxStartPointer = Input.mousePosition;
            // The y value is flipped because Input.mousePosition starts at the bottom, while OnGUI
            // draws top-down; ship screenPos (bottom-up too) is flipped where it is compared.
            boxStartPointer.y = Screen.height - boxStartPointer.y;
            boxFinishPointer = Input.mousePosition;
            boxFinishPointer.y = Screen.height - boxFinishPointer.y;

            boxSelectingLeft = left;
            boxSelectingRight = !left;

            UpdateBoxSelection();
        }
        void OnGUI()
        {
            // Draws the active box from boxStart with size boxFinish - boxStart in GUI
            // coordinates, with the origin at the top left: cyan-blue for selection, magenta for
            // attack.
            if (boxSelectingLeft)
            {
                GUI.backgroundColor = new Color(0f, 0.75f, 1f);
                GUI.color = new Color(0f, 0.75f, 1f);
                GUIStyle b = new GUIStyle("button");

                GUI.Box(new Rect(boxStart, boxFinish - boxStart), string.Empty, b);
            }
            if(boxSelectingRight)
            {
                GUI.backgroundColor = new Color(1f, 0f, 0.75f);
                GUI.color = new Color(1f, 0f, 0.75f);
                GUIStyle b = new GUIStyle("button");

                GUI.Box(new Rect(boxStart, boxFinish - boxStart), string.Empty, b);
            }
        }

        void FinishBoxSelection()
        {
            if (boxSelectingLeft)
            {
                // Without Left Shift the current targets are cleared first, so the box replaces
                // the selection; with Shift it adds to it.
                if(!Input.GetKey(KeyCode.LeftShift))
                {
                    if (VS.Ships.PlayerShipUI.local != null)
                    {
                        VS.Ships.PlayerShipUI.local.ClearTargets();
                    }
                }
                
                foreach(var ship in unitsInSelectBox)
                {
                    VS.Ships.PlayerShipUI.local.SetTarget(ship.transform, false);
                }
            }
            if (boxSelectingRight)
            {
                // Attack the thing; without Shift each attacker's list is cleared once, before its
                // first hostile boxed ship, so it attacks each of them.
                var cleared = new HashSet<VS.Ships.ShipBehaviour>();
                foreach (var ship in unitsInSelectBox)
                {
                    {                        
                        foreach (var target in VS.Ships.PlayerShipUI.local.targets)
                        {
                            if (target.ship.faction.isHostileTowards(ship.faction))
                            {
                                DefaultShipAIController.Target attackTarget = new DefaultShipAIController.Target(ship.transform, true);
                                if (!Input.GetKey(KeyCode.LeftShift) && cleared.Add(target.ship)) target.ship.GetComponent<DefaultShipAIController>().targets.Clear();
                                target.ship.GetComponent<DefaultShipAIController>().targets.Add(attackTarget);
                            }
                        }
                    }
                }
                // With Left Shift the boxed ships are also added to the UI selection after the
                // attack orders.
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    foreach (var ship in unitsInSelectBox)
                    {
                        VS.Ships.PlayerShipUI.local.SetTarget(ship.transform, false);
                    }
                }
            }
            // Clearing both flags makes the next UpdateUnitsOnScreen empty unitsInSelectBox.
            boxSelectingLeft = false;
            boxSelectingRight = false;
        }

        void UpdateBoxSelection()
        {
            boxFinishPointer = Input.mousePosition;
            boxFinishPointer.y = Screen.height - boxFinishPointer.y;

            // Orders the pointers so boxStart is top-left and boxFinish bottom-right. Example:
            // start (400,300), cursor (250,500) gives dir (-150,200), so boxStart (250,300) and
            // boxFinish (400,500).
            Vector3 dir = boxFinishPointer - boxStartPointer;
            if (dir.x < 0f && dir.y > 0f)
            {
                boxStart = new Vector2(boxFinishPointer.x, boxStartPointer.y);
                boxFinish = new Vector2(boxStartPointer.x, boxFinishPointer.y);
            }
            if (dir.x < 0f && dir.y < 0f)
            {
                boxFinish = boxStartPointer;
                boxStart = boxFinishPointer;
            }
            if (dir.x > 0f && dir.y > 0f)
            {
                boxFinish = boxFinishPointer;
                boxStart = boxStartPointer;
            }
            if (dir.x > 0f && dir.y < 0f)
            {
                boxStart = new Vector2(boxStartPointer.x, boxFinishPointer.y);
                boxFinish = new Vector2(boxFinishPointer.x, boxStartPointer.y);
            }
        }

        void FixedUpdate()
        {
            if(!tracking)
            {
                // Free mode closes the gap at rates 12 and 8 per second: with fixedDeltaTime 0.02,
                // 24% of the anchor gap and 16% of the zoom gap each step.
                anchor = Vector3.Lerp(anchor, actualAnchor, Time.fixedDeltaTime * 12f);
                zoom = Mathf.Lerp(zoom, actualZoom, Time.fixedDeltaTime * 8f);
            }
            else
            {
                // If the tracked object has been destroyed, tracking moves on to the first
                // selected target, or ends if no target is left.
                if(trackedObject == null)
                {
                    if (VS.Ships.PlayerShipUI.local.targets.Count > 0)
                    {
                        trackedObject = VS.Ships.PlayerShipUI.local.targets[0].t;
                        VS.Ships.PlayerShipUI.local.InitFor(VS.Ships.PlayerShipUI.local.targets[0].t.gameObject);
                    }
                    else
                    {
                        tracking = false;
                    }
                }
                // While tracking, the rate is 120 / zoom: zoom 10 with step 0.02 gives 0.24; zoom
                // 2 gives 1.2, which Lerp clamps to 1, so closer zoom follows tighter.
                anchor = Vector3.Lerp(anchor, actualAnchor, Time.fixedDeltaTime * 120f / zoom);
                zoom = Mathf.Lerp(zoom, actualZoom, Time.fixedDeltaTime * 120f / zoom);
            }
            
            if(trackedObject != null)
            {
                // Copied after the lerp, so the anchor reaches the object's new position from the
                // next step on.
                actualAnchor = trackedObject.position;
                
            }

            if(followTrackedRotation && trackedObject != null)
            {
            // Rotation-follow mode: the camera sits on the anchor, turns toward the object's
            // rotation, shifts by the ship's camOffset in its own axes, then backs off zoom units
            // along its local -z.
            transform.position = anchor;
            transform.rotation = Quaternion.Lerp(transform.rotation, trackedObject.rotation, Time.fixedDeltaTime * 4f);
            VS.Ships.ShipBehaviour sb = trackedObject.GetComponent<VS.Ships.ShipBehaviour>();
            if(sb != null)
            {
                    
                    transform.Translate(sb.ship.camOffset);
                    
            }
            transform.Translate(Vector3.back * zoom);
        }
        else {
                // Orbit mode: the camera sits zoom units from the anchor along offsetRotation's
                // forward and looks back at it.
                transform.position = anchor + (offsetRotation * Vector3.forward).normalized * zoom;
                transform.LookAt(anchor);
            }
        }

        public static bool IsOnScreen(Vector2 pos)
        {
            // Bounds are strict, so a point exactly on an edge, such as x = 0, counts as off
            // screen.
            if(pos.x > 0f && pos.x < Screen.width && pos.y > 0f && pos.y < Screen.height)
            {
                return true;
            }
            return false;
        }

        public void AddOnScreen(VS.Ships.ShipBehaviour b)
        {
            // Duplicate calls leave a ship listed once.
            if (unitsOnScreen.Contains(b)) return;
            unitsOnScreen.Add(b);
        }

        public void RemoveOnScreen(VS.Ships.ShipBehaviour b)
        {
            // Removing a ship that is not listed does nothing.
            if (unitsOnScreen.Contains(b)) unitsOnScreen.Remove(b);
        }
    }
}
