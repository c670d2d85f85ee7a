/*
 * Pairs a speed unit's symbol with the factor applied to raw speed values.
 */
namespace VS.Metrics
{
	public struct SpeedUnitConversion
	{
		public string symbol;

		public float modFromMetresPerSecond;
	}
}
