/*
 * Pairs a mass unit's symbol with the factor applied to raw mass values.
 */
namespace VS.Metrics
{
	public struct MassUnitConversion
	{
		public string symbol;

		public float modFromVSMass;
	}
}
