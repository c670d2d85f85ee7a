/*
 * Faction assets add themselves to a shared static list when enabled. Each faction carries an
 * affection list indexed by other factions' serialized ids: above 0.5 is friendly, below -0.5
 * hostile, and the range between them, ends included, neutral.
 */
using System.Collections.Generic;
using UnityEngine;
using VS.Assets;

namespace VS.Factions
{
    [System.Serializable][@VSAsset]
    public class Faction : DictionarizedScriptableObject
    {
        public static List<Faction> factions;
        public List<float> affection;

        [SerializeField] private int id;

        private void OnEnable()
        {
            base.OnEnable();
            if (factions == null)
                factions = new List<Faction>();
            if (!factions.Contains(this))
            {
                // The id is the serialized one, whatever the load order; affection lists are
                // indexed by it.
                factions.Add(this);
            }
        }

        /// <summary>
        /// Makes sure the factions list exists and reports how many factions it holds.
        /// </summary>
        public static void LoadFactions()
        {
            if (factions == null)
                factions = new List<Faction>();
            Debug.LogError("we already have " + factions.Count + " factions defined!");
        }

        public int GetID() { return id; }

        public void SetID(int i) { id = i; }

        /// <summary>
        /// Indexes affection directly by the other id; an affection of exactly 0.5 counts as
        /// neutral, not friendly.
        /// </summary>
        public bool isFriendlyTowards(Faction other) { return affection[other.GetID()] > 0.5f; }
        /// <summary>
        /// A null faction or an id outside the affection list counts as hostile instead of being
        /// looked up.
        /// </summary>
        public bool isHostileTowards(Faction other)
        {
            if (other == null)
            {
                Debug.LogError("Trying to get affection for NULL faction!");
                return true;
            }
            int otherId = other.GetID();
            if (otherId < 0 || otherId >= affection.Count)
                return true;
            return affection[otherId] < -0.5f;
        }
        public bool isNeutralTowards(Faction other) {return affection[other.GetID()] <= 0.5f && affection[other.GetID()] >= -0.5f; }
    }
}
