namespace VS.Metrics
{
	public struct DistanceUnitConversion
	{
		public string str;

		public float modFromVSDist;
	}
}
