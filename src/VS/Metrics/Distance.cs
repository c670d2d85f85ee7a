/*
 * Picks a display unit for a raw distance from fixed thresholds and supplies each unit's symbol
 * and multiplier. GetDistanceSmartConversion compares the raw value against descending cut-offs
 * and hands the chosen unit to GetDistanceUnitConversion, which fills a DistanceUnitConversion.
 * Callers then multiply the raw value by its factor.
 */
using UnityEngine;

namespace VS.Metrics
{
	public class Distance
	{
		public Distance()
		{
		}

		public static DistanceUnitConversion GetDistanceSmartConversion(float value)
		{
			DistanceUnitConversion distanceUnitConversion = new DistanceUnitConversion();
			// Each threshold is a strict greater-than on the raw value, tested largest first, so a
			// value equal to a cut-off falls to the next smaller unit.
			if (value > 8E+16f)
			{
				distanceUnitConversion = GetDistanceUnitConversion(DistanceUnit.Parsec);
			}
			else
			{
				if (value > 1E+14f)
				{
					distanceUnitConversion = GetDistanceUnitConversion(DistanceUnit.Lightyear);
				}
				else
				{
					if (value > 1E+08f)
					{
						distanceUnitConversion = GetDistanceUnitConversion(DistanceUnit.Astronomical);
					}
					else
					{
                        // Example: 500 raw passes only this test, giving km with factor 0.01,
                        // shown as 5 km.
                        if (value > 200f)
						{
							distanceUnitConversion = GetDistanceUnitConversion(DistanceUnit.Kilometer);
						}
						else
						{
							// 150 raw lands here and shows as 1500 m; zero, negative and NaN
							// values also end here because every comparison above is false.
							distanceUnitConversion = GetDistanceUnitConversion(DistanceUnit.Meter);
						}
					}
				}
			}
			return distanceUnitConversion;
		}

		/// <summary>
		/// Multiply by modFromVSDist; for every unit one raw unit is 10 m. VSMeter is returned
		/// only on request. An unlisted value yields a null symbol and 0.
		/// </summary>
		public static DistanceUnitConversion GetDistanceUnitConversion(DistanceUnit unit)
		{
			DistanceUnitConversion distanceUnitConversion = new DistanceUnitConversion();
			switch (unit)
			{
				case DistanceUnit.Meter:
				{
					distanceUnitConversion.symbol = "m";
					distanceUnitConversion.modFromVSDist = 10f;
					break;
				}
				case DistanceUnit.VSMeter:
				{
					// Factor 1 shows the raw value unchanged, under a placeholder symbol.
					distanceUnitConversion.symbol = "?";
					distanceUnitConversion.modFromVSDist = 1f;
					break;
				}
				case DistanceUnit.Kilometer:
				{
					distanceUnitConversion.symbol = "km";
					distanceUnitConversion.modFromVSDist = 0.01f;
					break;
				}
				case DistanceUnit.Astronomical:
				{
					distanceUnitConversion.symbol = "au";
					distanceUnitConversion.modFromVSDist = 6.684587E-11f;
					break;
				}
				case DistanceUnit.Lightyear:
				{
					distanceUnitConversion.symbol = "ly";
					distanceUnitConversion.modFromVSDist = 1.05700083E-15f;
					break;
				}
				case DistanceUnit.Parsec:
				{
					distanceUnitConversion.symbol = "pc";
					distanceUnitConversion.modFromVSDist = 3.240779E-16f;
					break;
				}
			}
			return distanceUnitConversion;
		}
	}
}
