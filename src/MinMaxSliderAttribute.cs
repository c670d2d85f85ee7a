/*
 * Unity field attribute holding a lower and an upper float bound, fixed at construction.
 */
using UnityEngine;

public class MinMaxSliderAttribute : PropertyAttribute
{
	public readonly float max;

	public readonly float min;

	public MinMaxSliderAttribute(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}
