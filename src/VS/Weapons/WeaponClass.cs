/*
 * Declares the three weapon categories: guns, missiles and torpedoes.
 */
using UnityEngine;

namespace VS.Weapons
{
    public enum WeaponClass
    {
        Gun,
        Missile,
        Torpedo

    }
}
