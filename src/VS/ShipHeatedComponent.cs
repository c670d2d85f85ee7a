/*
 * A ship component that carries heat data. Its Init overloads set the ship plus either the parent
 * or the heat data, and the second replaces the default HeatData.
 */
using System;
using UnityEngine;
using VS.Heat;
using VS.Ships;

namespace VS
{
    [Serializable]
    public class ShipHeatedComponent : ShipComponent
    {
        public HeatData heat = new HeatData();

        new void OnEnable()
        {
            base.OnEnable();
        }

        public override void Init(ShipBehaviour ship, ShipComponent parent)
        {
            this.ship = ship;
            this.parent = parent;
        }

        public override void Init(ShipBehaviour ship, HeatData data)
        {
            this.ship = ship;
            this.heat = data;
        }
    }
}
