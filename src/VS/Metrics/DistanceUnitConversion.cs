/*
 * Pairs a distance unit's symbol with the factor applied to raw distance values.
 */
namespace VS.Metrics
{
	public struct DistanceUnitConversion
	{
		public string symbol;

		public float modFromVSDist;
	}
}
