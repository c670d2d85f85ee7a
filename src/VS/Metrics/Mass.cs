/*
 * Chooses a display unit for a raw mass and supplies each unit's symbol and multiplier.
 * GetMassSmartConversion walks descending raw thresholds and passes the chosen MassUnit to
 * GetMassUnitConversion. The caller then multiplies the raw value by the returned factor.
 */
using UnityEngine;

namespace VS.Metrics
{
	public class Mass
	{
		public Mass()
		{
		}

		public static MassUnitConversion GetMassSmartConversion(float value)
		{
			MassUnitConversion massUnitConversion = new MassUnitConversion();
			// Strict greater-than tests run largest first. 50000 raw fails this one and passes the
			// next, giving tonnes at 0.01, shown as 500 t.
			if (value > 1.0E+07f)
			{
				massUnitConversion = Mass.GetMassUnitConversion(MassUnit.Megatonne);
			}
			else
			{
                if (value > 10000f)
				{
					massUnitConversion = Mass.GetMassUnitConversion(MassUnit.Tonne);
				}
				else
				{
					if (value > 1f)
					{
						massUnitConversion = Mass.GetMassUnitConversion(MassUnit.Kilogram);
					}
					else
					{
						// Values of 1 or below, including zero, negatives and NaN, get grams; 0.5
						// raw shows as 5000 g.
						massUnitConversion = Mass.GetMassUnitConversion(MassUnit.Gram);
					}
				}
			}
			return massUnitConversion;
		}

		/// <summary>
		/// Multiply the raw value by modFromVSMass to get the labelled amount; for every unit one
		/// raw unit is 10 kg. Gigatonne, VSGram and Solar come only from a direct request. An
		/// unlisted value returns a null symbol and 0.
		/// </summary>
		public static MassUnitConversion GetMassUnitConversion(MassUnit unit)
		{
			MassUnitConversion massUnitConversion = new MassUnitConversion();
			switch (unit)
			{
				case MassUnit.Gram:
				{
					massUnitConversion.symbol = "g";
					massUnitConversion.modFromVSMass = 10000f;
					break;
				}
				case MassUnit.Kilogram:
				{
					massUnitConversion.symbol = "kg";
					massUnitConversion.modFromVSMass = 10f;
					break;
				}
				case MassUnit.VSGram:
				{
					massUnitConversion.symbol = "?";
					massUnitConversion.modFromVSMass = 1f;
					break;
				}
				case MassUnit.Tonne:
				{
					massUnitConversion.symbol = "t";
					massUnitConversion.modFromVSMass = 0.01f;
					break;
				}
				case MassUnit.Megatonne:
				{
					massUnitConversion.symbol = "mt";
					massUnitConversion.modFromVSMass = 1E-08f;
					break;
				}
				case MassUnit.Gigatonne:
				{
					massUnitConversion.symbol = "gt";
					massUnitConversion.modFromVSMass = 1E-11f;
					break;
				}
				case MassUnit.Solar:
				{
					// The symbol joins the letter M with the ☉ character.
					massUnitConversion.symbol = "M" + '☉';
					// The factor is the float reciprocal of 1.98892 times ten to the 29th,
					// computed on every call.
					massUnitConversion.modFromVSMass = 1f / (1.98892f * Mathf.Pow(10f, 29f));
					break;
				}
			}
			return massUnitConversion;
		}
	}
}
