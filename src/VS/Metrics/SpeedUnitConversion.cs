namespace VS.Metrics
{
	public struct SpeedUnitConversion
	{
		public string str;

		public float modFromMetresPerSecond;
	}
}
