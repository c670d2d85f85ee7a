/*
 * Mass units mapped by GetMassUnitConversion, valued 0 through 6 in listed order.
 */
using UnityEngine;

namespace VS.Metrics
{
	public enum MassUnit
	{
		Gram,
		Kilogram,
		VSGram,
		Tonne,
		Megatonne,
		Gigatonne,
		Solar
	}
}
