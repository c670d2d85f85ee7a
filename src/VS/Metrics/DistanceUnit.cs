/*
 * Distance units mapped by GetDistanceUnitConversion, valued 0 through 5 in listed order.
 */
using UnityEngine;

namespace VS.Metrics
{
	public enum DistanceUnit
	{
		Meter,
		VSMeter,
		Kilometer,
		Astronomical,
		Lightyear,
		Parsec
	}
}
