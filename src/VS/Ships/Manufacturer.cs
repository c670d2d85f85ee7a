/*
 * Four ship manufacturers, valued 0 through 3 in the order listed.
 */
namespace VS.Ships
{
	public enum Manufacturer
	{
		Council,
		Humans,
		DracDor,
		AnkhouZhani
	}
}
