namespace VS.Metrics
{
	public struct MassUnitConversion
	{
		public string str;

		public float modFromVSMass;
	}
}
