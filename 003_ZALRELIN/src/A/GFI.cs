/*
 * Enum of twenty-six consecutive codes, 0 to 25, with no gaps.
 */
namespace A
{
	public enum GFI
	{
		I = 0,
		Z = 1,
		AB = 2,
		BB = 3,
		CB = 4,
		DB = 5,
		EB = 6,
		FB = 7,
		GB = 8,
		HB = 9,
		IB = 10,
		JB = 11,
		KB = 12,
		LB = 13,
		MB = 14,
		NB = 15,
		OB = 16,
		PB = 17,
		QB = 18,
		RB = 19,
		SB = 20,
		TB = 21,
		UB = 22,
		VB = 23,
		WB = 24,
		XB = 25
	}
}
