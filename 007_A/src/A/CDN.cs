/*
 * Enum with explicit values 0, 1 and 2, so its default value is I.
 */
namespace A
{
	public enum CDN
	{
		I = 0,
		Z = 1,
		AB = 2
	}
}
