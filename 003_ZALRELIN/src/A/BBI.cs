/*
 * Enum of codes 0 to 4, then 8 and 15; 15 equals 1|2|4|8.
 */
namespace A
{
	public enum BBI
	{
		I = 0,
		Z = 1,
		AB = 2,
		BB = 3,
		CB = 4,
		DB = 8,
		EB = 0xF
	}
}
