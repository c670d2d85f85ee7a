/*
 * Asset holding a ship's equipped components and inventory item stacks.
 */
using System.Collections.Generic;
using UnityEngine;
using VS;
using VS.Assets;

namespace VS.Ships
{
    [@VSAsset]
    [System.Serializable]
    public class ShipLoadout : ScriptableObject
    {
        public List<ShipComponent> equipped;
        public List<ItemStack> inventory;
    }
}
