/*
 * Picks enemy ships by weight, pools their prefabs and spawns them over the network with a random
 * loadout and an AI controller. Initialize must run first: it sums the entry weights and each
 * loadout list's weights that the random picks roll against, then creates one pool per entry.
 * Spawning takes an instance from the pool, sets it up and applies the loadout. It network-spawns
 * the ship when it lacks authority, then calls RpcSetupAI to attach a DefaultShipAIController
 * aimed at a target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using VS.Ships;
using VS.AI.Ships;

namespace VS
{
    [Serializable]
    public class EnemySpawner
    {
        [Serializable]
        public class Entry
        {
            [Serializable]
            public class LoadoutList
            {
                [Serializable]
                public struct Item
                {
                    public ShipLoadout loadout;
                    public float weighting;
                }

                public Item[] items;

                float totalLoadoutWeighting = 0;

                /// <summary>
                /// Cumulative-weight roll: with weights 1 and 3 the total is 4, so a roll of 2.5
                /// skips the first item (2.5 ≥ 1), drops to 1.5 and returns the second. The final
                /// return covers a roll left over after the loop, such as when the total is 0; an
                /// empty items array throws there.
                /// </summary>
                public ShipLoadout GetRandomLoadout()
                {
                    float roll = UnityEngine.Random.Range(0, totalLoadoutWeighting);
                    for (var i = 0; i < items.Length; i++)
                    {
                        if (roll < items[i].weighting) return items[i].loadout;
                        roll -= items[i].weighting;
                    }
                    return items[0].loadout;
                }

                /// <summary>
                /// Must run before GetRandomLoadout, and again whenever the weightings change.
                /// </summary>
                public void Initialize()
                {
                    totalLoadoutWeighting = 0;
                    for (var i = 0; i < items.Length; i++)
                    {
                        totalLoadoutWeighting += items[i].weighting;
                    }
                }
            }

            public Ship ship;
            public LoadoutList loadouts;
            public float weight;
        }

        public List<Entry> entries;

        float weightSum = 0;

        /// <summary>
        /// Same cumulative-weight roll over the entries, against the weightSum computed in
        /// Initialize.
        /// </summary>
        Entry GetRandomEntryForPlayer(Player player)
        {
            var rand = UnityEngine.Random.Range(0f, weightSum);
            for (var i = 0; i < entries.Count; i++)
            {
                if (rand < entries[i].weight) return entries[i];
                rand -= entries[i].weight;
            }
            return entries[0];
        }

        public void Initialize()
        {
            weightSum = 0;
            for (var i = 0; i < entries.Count; i++)
            {
                weightSum += entries[i].weight;
                entries[i].loadouts.Initialize();
            }
            InitializePooling();
        }

        void InitializePooling()
        {
            Debug.Log("Pooling Enemy Entities.");
            for (var i = 0; i < entries.Count; i++)
            {
                // Pool size follows the entry's share of the total weight, 1000 × share clamped to
                // 5–100. A share of 0.25 gives 250, clamped to 100; a share of 0.003 gives 3,
                // raised to 5.
                var pool_size = (int)Mathf.Clamp(1000 * entries[i].weight / weightSum, 5, 100);
                Debug.Log("Pooling " + pool_size + " " + entries[i].ship.name + " instances.");
                var pool = PoolingManager.CreatePool(entries[i].ship.shipPrefab, pool_size);
                pool.Setup();
            }
        }


        public void SpawnRandomEnemyOnPlayer(Player player)
        {
            var e = GetRandomEntryForPlayer(player);

            var loadout = e.loadouts.GetRandomLoadout();

            // Places the enemy 800 to 2000 units from the player's ship in a random direction and
            // turns it to face the ship.
            var position = player.ship.transform.position + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(800f, 2000f);
            var targetRot = Quaternion.LookRotation(player.ship.transform.position - position);

            var enemyShip = PoolingManager.Instantiate(e.ship.shipPrefab);
            enemyShip.transform.position = position;
            enemyShip.transform.rotation = targetRot;

            var shipBehaviour = enemyShip.GetComponent<ShipBehaviour>();
            shipBehaviour.SetupShip();
            // Swaps in a fresh copy of the inventory, so ApplyLoadout changes that copy rather
            // than the object the prefab refers to.
            shipBehaviour.inventory = GameObject.Instantiate(shipBehaviour.inventory);
            shipBehaviour.ApplyLoadout(loadout);
            // Authority goes to the local player's object, not the targeted player; a ship handed out
            // again by its pool is spawned (with that authority) already.
            if (!shipBehaviour.hasAuthority)
                NetworkServer.SpawnWithClientAuthority(enemyShip, Player.local.gameObject);
            RpcSetupAI(enemyShip, player.ship, UnityEngine.Random.Range(2f, 15f));
        }

        public ShipBehaviour SpawnEnemyEntryAtPosition(Ship ship, Vector3 position, Quaternion rotation, bool ai = true)
        {
            // Looks up the entry by ship; a ship with no entry leaves e null, and the next line
            // throws.
            var e = entries.Find(entry => entry.ship == ship);

            var loadout = e.loadouts.GetRandomLoadout();

            var enemyShip = PoolingManager.Instantiate(e.ship.shipPrefab);
            enemyShip.transform.position = position;
            enemyShip.transform.rotation = rotation;

            var shipBehaviour = enemyShip.GetComponent<ShipBehaviour>();
            shipBehaviour.SetupShip();
            shipBehaviour.inventory = GameObject.Instantiate(shipBehaviour.inventory);
            shipBehaviour.ApplyLoadout(loadout);
            if (!shipBehaviour.hasAuthority)
                NetworkServer.SpawnWithClientAuthority(enemyShip, Player.local.gameObject);
            if (ai)
            {
                // Positioned spawns always target the local player's ship, with accuracy drawn
                // from 8–30 instead of 2–15.
                RpcSetupAI(enemyShip, Player.local.ship, UnityEngine.Random.Range(8f, 30f));
            }
            return shipBehaviour;
        }

        [ClientRpc]
        void RpcSetupAI(GameObject ship, GameObject targetPlayer, float accuracy)
        {
            var ai = ship.AddComponent<DefaultShipAIController>();
            ai.accuracy = accuracy;
            ai.targetRange = 1000;
            var t = new DefaultShipAIController.Target(targetPlayer.transform, true);
            if (ai.targets == null) ai.targets = new List<DefaultShipAIController.Target>();
            ai.targets.Add(t);

            ship.transform.SetParent(Engine.inst.transform, true);

            var shipBehaviour = ship.GetComponent<ShipBehaviour>();

            shipBehaviour.faction = Engine.inst.enemyFaction;
            shipBehaviour.NetworkfactionName = "Faction:" + Engine.inst.enemyFaction.name;
        }
    }
}
