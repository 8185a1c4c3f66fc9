/*
 * Three state codes, 0 to 2, carried by DZH events.
 */
namespace A
{
	public enum EZH
	{
		I = 0,
		Z = 1,
		AB = 2
	}
}
