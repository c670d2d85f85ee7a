/*
 * Ship component with no fields of its own, marked as a VS asset; its OnEnable body is empty.
 */
using System;
using UnityEngine;
using VS.Assets;

namespace VS.Weapons
{
    [Serializable]
    [@VSAsset]
    public class Ammo : ShipComponent
    {
        public Ammo()
        {
        }

        private void OnEnable()
        {
        }
    }
}
