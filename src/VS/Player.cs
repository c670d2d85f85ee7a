/*
 * Networked player object that holds the chosen ship, faction, money and cursor assets, spawns its
 * ship on the server and mirrors it to every client. On the local player, Start loads a save or
 * initializes the scenario and sends the user name. SpawnAs sends the ship choice and then
 * CmdSpawnShip, which spawns the ship with client authority, sets its faction and power core, and
 * calls RpcSetShip. That RPC makes each client parent the ship, and makes the owning client add
 * controller, camera target and ship UI. Write and Read store the player as name, faction ID,
 * money, then ship data or one zero character.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using VS.Assets;
using VS.Controllers;
using VS.Factions;
using VS.Ships;
using VS.UI;
using VS.UI.Windows;
using VS.Power;
using VS.Serialization;

namespace VS
{
    public class Player : NetworkBehaviour, ISerializableCustom
    {
        public bool autoSpawn = false;

        private SmoothFollow camera;
        public Ship shipData;

        public GameObject ship;

        [HideInInspector]
        public ShipBehaviour shipBehaviour;

        public int money = 50000;

        public Texture2D cursor;
        public Texture2D targetCursorTexture;
        public Texture2D targetStatusTexture;
        public Texture2D targetOutOfScreen;
        public GameObject targetCursorPrefab;
        public Vector2 cursorCenter;

        public Cursors cursors;
        public VSWindowCursors wndCursors;
        public FactionedSprite targetCursors;
        public StatusSprite statusTextures;
        public FactionedSprite targetOutOfScreenTextures;

        public Faction faction;

        public GameObject[] localOnlyGameObjects;

        public static Player local;

        public AudioSource audioSource2D;
        public AudioSource audioSource3D;

        [HideInInspector]
        [NonSerialized]
        public float shownMoney;

        public PowerCore dbgPowerCore;

        /// <summary>
        /// Keeps the asset locally and sends the server a "TypeName:assetName" key: a Ship asset
        /// named Corvette whose runtime type is Ship goes out as "Ship:Corvette", which
        /// CmdSetShipData resolves through DictionarizedScriptableObject.GetByFullName.
        /// </summary>
        public void SetShipData(Ship _ship)
        {
            Debug.Log("SETSHIPDATA!");
            shipData = _ship;
            CmdSetShipData(_ship.GetType().Name + ":" + _ship.name);
        }

        [Command]
        void CmdSetShipData(string name)
        {
            Debug.Log("CMD - " + name);
            shipData = (Ship)DictionarizedScriptableObject.GetByFullName(name);
        }

        public void SpawnAs(Ship _ship)
        {
            if(isLocalPlayer)
            {
                RTSCamera.inst.enabled = false;
                Camera.main.GetComponent<SmoothFollow>().enabled = true;
                name = "Player(local)";
                // if we are the server we already did our stuff before
                Debug.Log("Spawning player as " + _ship.name);
                // On a client the ship choice is sent before CmdSpawnShip, so the server holds
                // shipData when it spawns the ship.
                if (!isServer)
                    SetShipData(_ship);
                shipData = _ship;
                CmdSpawnShip();
                CmdSetName(System.Environment.UserName);
            }
        }

        /// <summary>
        /// Field order must match Read: name string, faction ID as Int32, money as Int32, then the
        /// ship's data and behaviour state, or one zero character when there is no ship.
        /// </summary>
        public void Write(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(name);
            writer.Write(faction.GetID());
            writer.Write(money);
            
            if(shipBehaviour != null)
            {
                shipBehaviour.ship.Write(stream);
                shipBehaviour.Write(stream);
            }
            else
            {
                writer.Write('\0');
            }
        }

        public void Read(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            name = reader.ReadString();
            int factionID = reader.ReadInt32();
            faction = Faction.factions.Find(f => f.GetID() == factionID);
            money = reader.ReadInt32();

            // Ship.Read and ReadMounts together read what ship.Write wrote, and shipBehaviour.Read
            // follows, keeping Write's order.
            shipData = Ship.Read(stream);
            // A player saved without a ship (Write's single 0) gets none and can buy one.
            if (shipData == null)
                return;
            // SpawnAs acts only for the local player, and ReadMounts goes through shipBehaviour,
            // which RpcSetShip assigns.
            SpawnAs(shipData);
            shipBehaviour.ship.ReadMounts(stream);
            shipBehaviour.Read(stream);
        }

        void OnDestroy()
        {
            // Runs whenever any Player object is destroyed, remote ones included.
            Engine.inst.Save();
        }

        /// <summary>
        /// Each texture is optional and only its own set is built when present; the hardware cursor
        /// switches to the neutral one with cursorCenter as hotspot.
        /// wndCursors._default.CreateColors runs in every case.
        /// </summary>
        public void CreateCursors()
        {
            if (cursor != null)
            {
                cursors = CreateCursors(cursor);
                Cursor.SetCursor(cursors.neutral, cursorCenter, CursorMode.Auto);
            }

            if (targetCursorTexture != null)
            {
                targetCursors = CreateFactionedSprite(targetCursorTexture);
            }

            if(targetOutOfScreen != null)
            {
                targetOutOfScreenTextures = CreateFactionedSprite(targetOutOfScreen);
            }

            if (targetStatusTexture != null)
            {
                statusTextures = new StatusSprite(targetStatusTexture);
            }

            wndCursors._default.CreateColors();
        }

        /// <summary>
        /// Stores the GUID in the synced field, applies it to the server's ship, then repeats both
        /// on every client through RpcSetPowerCore.
        /// </summary>
        [Command]
        void CmdSetPowerCore(string componentGUID)
        {
            shipBehaviour.NetworkpowerCoreName = componentGUID;
            shipBehaviour.SetPowerCore(componentGUID);

            RpcSetPowerCore(componentGUID);
        }

        /// <summary>
        /// Same pattern as CmdSetPowerCore for the faction; CmdSpawnShip calls it with a
        /// "TypeName:name" key built like SetShipData's.
        /// </summary>
        [Command]
        void CmdSetFaction(string name)
        {
            shipBehaviour.NetworkfactionName = name;
            shipBehaviour.SetFaction(name);

            RpcSetFaction(name);
        }

        [ClientRpc]
        void RpcSetPowerCore(string componentGUID)
        {
            shipBehaviour.NetworkpowerCoreName = componentGUID;
            shipBehaviour.SetPowerCore(componentGUID);
        }

        [ClientRpc]
        void RpcSetFaction(string name)
        {
            // A client with no ship behaviour yet skips the faction.
            if (shipBehaviour != null)
                shipBehaviour.SetFaction(name);
        }

        void Awake()
        {
            // Start also assigns local for the local player, so local gets set even if
            // isLocalPlayer is still false here.
            if (isLocalPlayer)
                local = this;
        }

        IEnumerator Start()
        {
            // Remote copies drop the objects meant only for the owning client.
            if(!isLocalPlayer)
            {
                foreach(GameObject go in localOnlyGameObjects)
                {
                    Destroy(go);
                }
            }
            else
            {
                local = this;

                // A pending save takes precedence over a scenario; with neither, no world setup
                // happens.
                if(!String.IsNullOrEmpty(VS.UI.PlayMenu.saveToLoad))
                {
                    // One frame later: SpawnAs needs RTSCamera.inst, which the camera's Start sets.
                    yield return null;
                    Engine.inst.Load(VS.UI.PlayMenu.saveToLoad);
                }
                else if(Engine.szenario != null)
                {
                    Engine.szenario.Initialize();
                }
                else
                {
                    Debug.LogError("No szenario selected.");
                }

                CmdSetName(System.Environment.UserName);

                // A particular user name gets a fixed amount of money and shows the ship dialog's
                // birthday element.
                if (System.Environment.UserName.ToLower().Contains("robin"))
                {
                    money = 291216;
                    VS.Ships.ShipSelectionDialog.inst.birthday.gameObject.SetActive(true);
                }

                // The spawner is initialized only on the host, and only when it is already
                // enabled.
                if(Engine.inst.spawnerEnabled && isServer)
                {
                    Engine.inst.spawnerEnabled = true;
                    Engine.inst.spawner.Initialize();
                }
            }

            // Every instance, local or remote, registers with Engine and builds its cursors.
            Engine.AddPlayer(this);

            CreateCursors();
        }

        [Command]
        void CmdSetName(string name)
        {
            // The RPC renames the object on clients, and the server renames its own copy and its
            // ship right after.
            RpcSetName(name);

            gameObject.name = name;
            if (this.ship != null)
                this.ship.gameObject.name = name;
        }

        [ClientRpc]
        void RpcSetName(string name)
        {
            gameObject.name = name;
            if (this.ship != null)
                this.ship.gameObject.name = name;
        }

        private Cursors CreateCursors(Texture2D cursor)
        {
            return new Cursors(cursor);
        }

        private FactionedSprite CreateFactionedSprite(Texture2D tex)
        {
            return new FactionedSprite(tex);
        }

        /// <summary>
        /// Coroutine, to be run with StartCoroutine; a delay of 0 or less toggles the ship
        /// selection dialog at once.
        /// </summary>
        public IEnumerator EnableRespawn(float delay = 0f)
        {
            Debug.Log("ENABLED RESPAWN!");
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            ShipSelectionDialog.inst.ToggleShow();
        }

        /// <summary>
        /// Returns p unless another player's ship lies within 10 units of it; then it picks a
        /// random direction and a distance of 1000 to 4000 from that ship. Example: a ship at the
        /// origin and p = (5, 0, 0) are 5 apart, so direction (0, 1, 0) with length 2500 gives (0,
        /// 2500, 0). Only the first such ship counts, and the new point is not rechecked.
        /// </summary>
        private Vector3 GetSpawnPoint(Vector3 p)
        {
            Player nearPlayer = null;
            for(int i = 0; i < Engine.inst.players.Count; i++)
            {
                if(Engine.inst.players[i] != this && Engine.inst.players[i].ship != null && Vector3.Distance(Engine.inst.players[i].ship.transform.position, p) < 10f) {
                    nearPlayer = Engine.inst.players[i];
                    break;
                }
            }

            if(nearPlayer != null)
            {
                Vector3 rndPoint = UnityEngine.Random.onUnitSphere;
                float rndLength = UnityEngine.Random.Range(1000f, 4000f);

                return nearPlayer.ship.transform.position + rndPoint * rndLength;
            }
            else
            {
                return p;
            }
        }

        [Command]
        public void CmdSpawnShip()
        {
            Debug.Log("Spawning ship: " + this.name);
            // The ship is created under this player's transform, using the faction set when the
            // command runs.
            ship = Ship.SpawnInstance(shipData, transform, faction);

            ship.transform.position = GetSpawnPoint(ship.transform.position);

            this.shipBehaviour = ship.GetComponent<ShipBehaviour>();
            // Spawning must precede RpcSetShip, since a GameObject can only be passed in an RPC
            // once it is spawned on the network.
            NetworkServer.SpawnWithClientAuthority(ship, gameObject);
            CmdSetFaction(faction.GetType().Name + ":" + faction.name);

            // Syncs the power core's ID so clients can resolve the same core.
            shipBehaviour.NetworkpowerCoreName = shipBehaviour.powerCore.SerializedID;
            shipBehaviour.ship = shipData;

            shipBehaviour.SetupShip();
            RpcSetShip(ship);
        }

        [ClientRpc]
        public void RpcSetShip(GameObject ship)
        {
            // Hides the owner's respawn message and stops it from blocking clicks.
            if (isLocalPlayer && PlayerShipUI.local != null)
            {
                PlayerShipUI.local.ShowRespawnMessage(false);
                PlayerShipUI.local.rspwnMsgCG.alpha = 0f;
                PlayerShipUI.local.rspwnMsgCG.blocksRaycasts = false;
            }

            this.ship = ship;
            this.shipBehaviour = ship.GetComponent<ShipBehaviour>();
            shipBehaviour.SetupShip();
            // worldPositionStays false keeps the ship's local transform values, so it sits at the
            // same offset under each client's player object.
            ship.transform.SetParent(transform, false);
            PlayerReference.AddTo(ship, this);

            if(isLocalPlayer)
            {
                // Child colliders already on a layer other than Default keep their layer.
                ship.layer = LayerMask.NameToLayer("LocalPlayer");
                // move all colliders in the default layer to the local player layer
                int defaultLayer = LayerMask.NameToLayer("Default");
                Collider[] colliders = ship.GetComponentsInChildren<Collider>();
                foreach(Collider c in colliders)
                {
                    if (c.gameObject.layer == defaultLayer)
                        c.gameObject.layer = ship.layer;
                }

                SmoothFollow.inst.offset = local.shipData.camOffset;
                // A controller is added on each RpcSetShip; CleanUpBeforeRespawn removes the
                // previous one before a respawn.
                PlayerShipController shipController = this.gameObject.AddComponent<PlayerShipController>();
                shipController.behaviour = ship.GetComponent<ShipBehaviour>();
                shipController.motor = ship.GetComponent<ShipMotor>();

                // in case isLocalPlayer is false we dont create PlayerShipUI
                if(PlayerShipUI.local == null && isLocalPlayer)
                    this.gameObject.AddComponent<PlayerShipUI>();

                camera = Camera.main.GetComponent<SmoothFollow>();
                if (ship != null)
                    camera.SetTarget(ship.transform);

                PlayerShipUI.local.InitFor(ship);
            }
        }

        void CleanUpBeforeRespawn()
        {
            if(isLocalPlayer)
            {
                PlayerShipController shipController = this.GetComponent<PlayerShipController>();
                // DestroyImmediate removes the components at once, so lookups and AddComponent
                // later in the same frame do not find the old ones.
                DestroyImmediate(shipController);

                PlayerShipUI shipUi = this.GetComponent<PlayerShipUI>();
                DestroyImmediate(shipUi);
            }
        }

        /// <summary>
        /// Cleanup runs before CmdSpawnShip so the next RpcSetShip adds a fresh controller and UI;
        /// the lookup afterwards links the controller to the components of this.ship.
        /// </summary>
        public void Respawn()
        {
            PlayerShipUI.local.rspwnMsgCG.alpha = 0f;
            PlayerShipUI.local.rspwnMsgCG.blocksRaycasts = false;
            SmoothFollow.inst.offset = shipData.camOffset;
            CleanUpBeforeRespawn();
            CmdSpawnShip();

            PlayerShipController shipController = this.GetComponent<PlayerShipController>();
            shipController.behaviour = ship.GetComponent<ShipBehaviour>();
            shipController.motor = ship.GetComponent<ShipMotor>();
        }

        public void Setup()
        {
        }
    }
}
