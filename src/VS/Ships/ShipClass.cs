/*
 * Declares the ship categories, ordered from the smallest scout up to capital ships.
 */
using UnityEngine;

namespace VS.Ships
{
    /// <summary>
    /// Members take implicit values 0 to 12 in declaration order.
    /// </summary>
    public enum ShipClass
    {
        SCOUT,
        LIGHT_FIGHTER,
        HEAVY_FIGHTER,
        LIGHT_BOMBER,
        HEAVY_BOMBER,
        FIGHTER_BOMBER_HYBRID,
        LIGHT_CORVETTE,
        HEAVY_CORVETTE,
        LIGHT_FRIGATE,
        HEAVY_FRIGATE,
        LIGHT_DESTROYER,
        HEAVY_DESTROYER,
        CAPITAL,
    }

}
