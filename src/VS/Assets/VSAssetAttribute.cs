/*
 * Marker attribute with no data, allowed only on classes; Ammo, Weapon and WeaponMount carry it.
 */
using System;
using UnityEngine;

namespace VS.Assets
{
    [AttributeUsage(AttributeTargets.Class)]
    public class VSAssetAttribute : Attribute
    {
        public VSAssetAttribute()
        {
        }
    }
}
