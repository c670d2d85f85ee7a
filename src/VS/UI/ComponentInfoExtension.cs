/*
 * Writes an info panel for one ship component or a whole ship into a UI parent, one line at a
 * time, through a ComponentInfoConstructor. Each line is a nested coroutine started on the
 * caller's behaviour and awaited, so lines appear strictly in order. A static writing flag is
 * shared by both coroutines: a request of either kind waits frame by frame until the current one
 * finishes, so two panels never write interleaved lines. Masses, distances and speeds are first
 * converted to a unit chosen for their magnitude, then formatted with that unit's symbol.
 */
using UnityEngine;
using VS.Weapons;
using VS.Metrics;
using System.Collections;
using VS.Ships;
using VS.Ships.Extentions;
using UnityEngine.UI;

namespace VS.UI
{
    public static class ComponentInfoExtension
    {
        public static IEnumerator CreateInfo(this ShipComponent component, RectTransform parent, GUISkin skin, MonoBehaviour callingBehaviour, AudioClip audioOnWrite)
        {
            // Polls once per frame; the check and the set below have no yield between them, so
            // when the flag clears only one waiting coroutine can take it.
            while (writing)
                yield return new WaitForEndOfFrame();
            writing = true;
            // The flag is cleared however the writing ends, so a failed step does not hold up
            // every later info.
            try
            {
                yield return new WaitForSeconds(0.5f);

                GameObject masterGO = new GameObject(component.name + "-info");
                Transform mastert = masterGO.transform;
                mastert.SetParent(mastert, false);
                // Every line below goes through this one constructor, which places it under parent
                // with the given skin and receives the audio clip for writing.
                ComponentInfoConstructor constr = new ComponentInfoConstructor(parent, skin);
                constr.audioOnWrite = audioOnWrite;
                // The name header ends with a newline, leaving a gap before the first section.
                yield return callingBehaviour.StartCoroutine(constr.Text("<<<<<<<<<" + component.name + ">>>>>>>>>\n", "Text::Name", TextAnchor.UpperCenter));

                if (typeof(ShipComponent).IsAssignableFrom(component.GetType()))
                {
                    // The unit is picked from this mass; the value is then multiplied by
                    // modFromVSMass and printed with that unit's symbol.
                    MassUnitConversion mconv = Mass.GetMassSmartConversion(component.mass);

                    yield return callingBehaviour.StartCoroutine(constr.Text("<<<General Info>>>", "Text::Head_Component", TextAnchor.UpperCenter));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Mass: {0:0.0} {1}", (component.mass * mconv.modFromVSMass), mconv.symbol), "Text::Mass"));
                    if (typeof(ShipHeatedComponent).IsAssignableFrom(component.GetType()))
                    {
                        ShipHeatedComponent hcomp = component as ShipHeatedComponent;
                        // Heat is printed as current, then min/max, each rounded to a whole
                        // degree.
                        yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Current Heat: {0:0.}°C ({1:0.}°C/{2:0.}°C)", hcomp.heat.curr, hcomp.heat.min, hcomp.heat.max)));
                    }
                    // A component with no parent is shown as attached to the ship itself.
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Attached to: [{0}]", (component.Parent == null ? "Ship" : component.Parent.ToString()) + "\n")));
                }

                //If a weapon, display weapon-specific info
                if (typeof(Weapon).IsAssignableFrom(component.GetType()))
                {
                    Weapon w = component as Weapon;

                    yield return callingBehaviour.StartCoroutine(constr.Text("<<<Weapon Info>>>", "Text::Head_Weapon", TextAnchor.UpperCenter));
                    // DPS is damage times rate of fire, rounded to a whole number: damage 20 at
                    // rate 2.5 prints "DPS: 50".
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("DPS: {0:0.}", w.damage * w.rateOfFire)));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Damage: {0:0.}", w.damage)));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Rate of fire: {0:0.0}", w.rateOfFire)));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Energy consumed: {0:0.}", w.powerConsumptionPerShot)));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Heat generation: {0:0.}", w.heatGenerationPerShot)));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Spread: {0:0.}", w.spread)));
                    string ammos = string.Empty;
                    // Builds the ammo list as bracketed names separated by commas, with no
                    // separator after the last: ammo types A and B give "[A], [B]".
                    for (int i = 0; i < w.ammoUsed.Count; i++)
                    {
                        ammos += "[" + w.ammoUsed[i].name + "]";
                        if (i + 1 < w.ammoUsed.Count)
                            ammos += ", ";
                    }
                    // A weapon with no ammo types is shown as using power.
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Ammo: {0}", ammos == string.Empty ? "Power" : ammos)));
                    // Range and projectile size each get their own unit, picked from their own
                    // magnitude, so they can print in different units.
                    DistanceUnitConversion dconv = Distance.GetDistanceSmartConversion(w.projectile.maxDist);
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Max. range: {0:0.0}{1}", (w.projectile.maxDist * dconv.modFromVSDist), dconv.symbol)));
                    dconv = Distance.GetDistanceSmartConversion(w.projectile.hitSize);
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Projectile size: {0:0.00}{1}", (w.projectile.hitSize * dconv.modFromVSDist), dconv.symbol)));
                    // Speed is scaled by modFromMetresPerSecond, unlike the distance lines above.
                    SpeedUnitConversion vconv = Velocity.GetVelocitySmartConversion(w.projectile.speed);
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Projectile speed: {0:0.}{1}", (w.projectile.speed * vconv.modFromMetresPerSecond), vconv.symbol)));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Spread: {0:0.}", w.spread)));
                }
            }
            finally
            {
                writing = false;
            }
            yield return null;
        }

        /// <summary>
        /// Writes a ship summary: name, hull, mass and, when the ship has a ShipMotor, its thruster
        /// figures. It shares the writing flag with CreateInfo, so it waits for any component info
        /// still being written.
        /// </summary>
        public static IEnumerator CreateShipInfo(this ShipBehaviour ship, RectTransform parent, GUISkin skin, MonoBehaviour callingBehaviour, AudioClip audioOnWrite)
        {
            while (writing)
                yield return new WaitForEndOfFrame();
            writing = true;
            // The flag is cleared however the writing ends, so a failed step does not hold up
            // every later info.
            try
            {
                yield return new WaitForSeconds(0.5f);

                GameObject masterGO = new GameObject(ship.name + "-info");
                Transform mastert = masterGO.transform;
                mastert.SetParent(mastert, false);
                ComponentInfoConstructor constr = new ComponentInfoConstructor(parent, skin);
                constr.audioOnWrite = audioOnWrite;
                // The "(Clone)" suffix that Unity adds to instantiated objects is stripped from
                // the shown name.
                yield return callingBehaviour.StartCoroutine(constr.Text("<<<<<<<<<" + ship.ship.name.Replace("(Clone)", string.Empty) + ">>>>>>>>>\n", "Text::Name", TextAnchor.UpperCenter));

                // SetupShip runs before any ship value is read; the mass read next is reused for
                // the mass line and for every thrust ratio below.
                ship.SetupShip();
                float mass = ship.GetMass();
                MassUnitConversion mconv = Mass.GetMassSmartConversion(mass);

                // Hull and max hull are rounded to whole numbers.
                yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Hull: {0:0} / {1:0}", ship.GetHull(), ship.GetMaxHull()), "Text::Hull"));
                yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Mass: {0:0.0} {1}", (mass * mconv.modFromVSMass), mconv.symbol), "Text::Mass"));

                ShipMotor motor = ship.GetComponent<ShipMotor>();
                // Ships without a ShipMotor get no thruster section.
                if (motor != null)
                {
                    // The motor is set up before its customSpeedLimit is read.
                    motor.Setup();
                    yield return callingBehaviour.StartCoroutine(constr.Text("<<<Thruster Info>>>", "Text::Head_Thruster", TextAnchor.UpperCenter));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Power usage: {0:0.00}/Thrust", ship.ship.thrusterPowerConsumption), "Text::Thrust::Power"));
                    SpeedUnitConversion vconv = Velocity.GetVelocitySmartConversion(motor.customSpeedLimit.forward);
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Battle speed: {0:0} {1}\n", (motor.customSpeedLimit.forward * vconv.modFromMetresPerSecond), vconv.symbol), "Text::Thrust::Speed"));
                    // Each thrust line prints the raw thrust and, in brackets, thrust divided by
                    // ship mass: forward thrust 1000 on mass 250 prints "Forward thrust:
                    // 1000(4.0)". mass is a float, so a zero mass gives an infinite ratio, not an
                    // exception.
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Forward thrust: {0:0}({1:0.0})", ship.ship.thrust.forward, ship.ship.thrust.forward / mass), "Text::Thrust::F"));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Backward thrust: {0:0}({1:0.0})", ship.ship.thrust.backward, ship.ship.thrust.backward / mass), "Text::Thrust::B"));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Left thrust: {0:0}({1:0.0})", ship.ship.thrust.left, ship.ship.thrust.left / mass), "Text::Thrust::L"));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Right thrust: {0:0}({1:0.0})", ship.ship.thrust.right, ship.ship.thrust.right / mass), "Text::Thrust::R"));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Up thrust: {0:0}({1:0.0})", ship.ship.thrust.up, ship.ship.thrust.up / mass), "Text::Thrust::U"));
                    yield return callingBehaviour.StartCoroutine(constr.Text(string.Format("Down thrust: {0:0}({1:0.0})", ship.ship.thrust.down, ship.ship.thrust.down / mass), "Text::Thrust::D"));
                }
            }
            finally
            {
                writing = false;
            }
            yield return null;
        }

        public static void CreateItemSlotExtra<T>(this ShipComponent component, ItemSlotUI slot) where T : ShipComponent
        {

        }

        /// <summary>
        /// Shared by CreateInfo and CreateShipInfo; true while either is writing and cleared in
        /// their finally blocks.
        /// </summary>
        static bool writing = false;
    }
}
