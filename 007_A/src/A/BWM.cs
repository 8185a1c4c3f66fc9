/*
 * Enum numbered 1 to 9, so its default value 0 names no member.
 */
namespace A
{
	public enum BWM
	{
		I = 1,
		Z = 2,
		AB = 3,
		BB = 4,
		CB = 5,
		DB = 6,
		EB = 7,
		FB = 8,
		GB = 9
	}
}
