/*
 * Chooses a display unit for a raw speed and supplies each unit's symbol and multiplier, two of
 * them scaled by the HDS and C constants of VS.VSMath.Math. GetVelocitySmartConversion checks
 * descending thresholds, partly derived from HDS, and passes the chosen SpeedUnit to
 * GetSpeedUnitConversion. Miles per hour and kilometres per hour are returned only on direct
 * request.
 */
using System;
using UnityEngine;

namespace VS.Metrics
{
	public class Velocity
	{
		public Velocity()
		{
		}

		public static SpeedUnitConversion GetVelocitySmartConversion(float value)
		{
			SpeedUnitConversion speedUnitConversion = new SpeedUnitConversion();
			// The float value is widened to double to compare with HDS divided by 10. Anything
			// above that is shown as a percentage of C.
			if (value > VS.VSMath.Math.HDS / 10d)
			{
				speedUnitConversion = Velocity.GetSpeedUnitConversion(SpeedUnit.Lightspeed);
			}
			else
			{
				if (value > VS.VSMath.Math.HDS / 1000d)
				{
					speedUnitConversion = Velocity.GetSpeedUnitConversion(SpeedUnit.HyperdriveSpeed);
				}
				else
				{
					// Values above 100000 that reach this test also get %HDS, the same unit as the
					// branch before. Only values no greater than HDS/1000 get this far.
					if (value > 100000f)
					{
						speedUnitConversion = Velocity.GetSpeedUnitConversion(SpeedUnit.HyperdriveSpeed);
					}
					else
					{
						// 500 raw gives km/s at 0.01, shown as 5 km/s. 50 raw falls through to
						// m/s, shown as 500 m/s, as do zero, negatives and NaN.
						if (value > 100f)
						{
							speedUnitConversion = Velocity.GetSpeedUnitConversion(SpeedUnit.KilometresPerSecond);
						}
						else
						{
							speedUnitConversion = Velocity.GetSpeedUnitConversion(SpeedUnit.MetresPerSecond);
						}
					}
				}
			}
			return speedUnitConversion;
		}

		/// <summary>
		/// Multiply the raw value by the factor; m/s, km/h, km/s and mph all put one raw unit at 10
		/// m/s, and so do the two percent units (float copies of HDS and C). An unlisted value yields a
		/// null str and 0.
		/// </summary>
		public static SpeedUnitConversion GetSpeedUnitConversion(SpeedUnit unit)
		{
			SpeedUnitConversion speedUnitConversion = new SpeedUnitConversion();
			switch (unit)
			{
				case SpeedUnit.MetresPerSecond:
				{
					speedUnitConversion.symbol = "m/s";
					speedUnitConversion.modFromMetresPerSecond = 10f;
					break;
				}
				case SpeedUnit.MilesPerHour:
				{
					speedUnitConversion.symbol = "mph";
					speedUnitConversion.modFromMetresPerSecond = 22.3694f;
					break;
				}
				case SpeedUnit.KilometresPerHour:
				{
					speedUnitConversion.symbol = "km/h";
					speedUnitConversion.modFromMetresPerSecond = 36f;
					break;
				}
				case SpeedUnit.KilometresPerSecond:
				{
					speedUnitConversion.symbol = "km/s";
					speedUnitConversion.modFromMetresPerSecond = 0.01f;
					break;
				}
				case SpeedUnit.HyperdriveSpeed:
				{
					speedUnitConversion.symbol = "%HDS";
					// HDS is narrowed to float before the division, so the factor carries only
					// float precision.
					speedUnitConversion.modFromMetresPerSecond = 1000f / (float)VS.VSMath.Math.HDS;
					break;
				}
				case SpeedUnit.Lightspeed:
				{
					speedUnitConversion.symbol = "%LS";
					speedUnitConversion.modFromMetresPerSecond = 1000f / (float)VS.VSMath.Math.C;
					break;
				}
			}
			return speedUnitConversion;
		}
	}
}
