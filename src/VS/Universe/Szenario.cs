/*
 * Scenario asset with the starting money, position, ship and quests; Initialize applies the money
 * and position to Player.local and starts each listed quest through QuestEngine.inst.
 */
using System;
using UnityEngine;
using VS;
using VS.Assets;
using VS.Quests;
using VS.Ships;

namespace VS.Universe
{
    [Serializable]
    [@VSAsset]
    public class Szenario : DictionarizedScriptableObject
    {
        public string name;

        public Ship playerShip;
        public int startMoney;

        public Vector3 startPosition;

        public Quest[] startQuests;

        public void Initialize()
        {
            Player.local.money = startMoney;
            Player.local.transform.position = startPosition;

            foreach (var quest in startQuests)
            {
                QuestEngine.inst.StartQuest(quest);
            }
        }
    }
}
