/*
 * Speed units mapped by GetSpeedUnitConversion, valued 0 through 5 in listed order.
 */
using UnityEngine;

namespace VS.Metrics
{
	public enum SpeedUnit
	{
		MetresPerSecond,
		MilesPerHour,
		KilometresPerHour,
		KilometresPerSecond,
		HyperdriveSpeed,
		Lightspeed
	}
}
