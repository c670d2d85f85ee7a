/*
 * Resolves the shared FactionList in LoadList: from Engine's factions field when Engine.Inst
 * exists, otherwise by searching loaded FactionList objects, logging an error if neither gives
 * one.
 */
using UnityEngine;
using VS;

namespace VS.Factions
{
    [System.Serializable]
    public class FactionList : ScriptableObject {
        public Faction[] factions;
        public static FactionList inst;
        public static void LoadList() {
            if (Engine.Inst == null) {
                inst = FindObjectOfType<FactionList>();
                if (inst == null)
                    Debug.LogError("Unable to find runtime FactionList.");
            }
            else {
                inst = Engine.inst.factions;
                if (inst == null)
                    Debug.LogError("Unable to find runtime FactionList.");
            }
        }
    }
}
