/*
 * Shop stock as a serializable asset: a list of entries, each offering a component at a cost, with
 * remaining and bought quantities and optional traded components and counts.
 */
using UnityEngine;
using VS.Assets;

namespace VS.Economy.Shops
{
    [System.Serializable][@VSAsset]
    public class ShopData : ScriptableObject
    {
        [System.Serializable]
        public class Entry
        {
            /// <summary>
            /// int.MaxValue as the default stock, the count the shop slots show as unlimited.
            /// </summary>
            public uint quantityLeft   = int.MaxValue;
            public uint quantityBought = 1;
            public ShipComponent component;
            public uint cost;
            public ShipComponent[] tradedComponents;
            public uint[] tradedQuantity;
        }
        [System.Serializable]
        public class EntryList
        {
            /// <summary>
            /// Wraps the serialized array so callers index entries and read Count without reaching
            /// the array itself.
            /// </summary>
            [SerializeField] Entry[] items;
            public int Count { get { return items.Length; } }
			public Entry this[int id] { get { return items[id]; } set { items[id] = value; } }
        }
        public EntryList entries;
        public bool test;
    }
}
