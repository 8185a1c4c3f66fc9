/*
 * COM-visible enum with shared values: I, Z and MB are all 0, and KB and NB are both 13, so
 * converting a value to its name is ambiguous.
 */
using System.Runtime.InteropServices;

namespace A
{
	[ComVisible(true)]
	public enum MPEGFormat
	{
		I = 0,
		Z = 0,
		AB = 1,
		BB = 101,
		CB = 2,
		DB = 3,
		EB = 4,
		FB = 104,
		GB = 8,
		HB = 10,
		IB = 11,
		JB = 12,
		KB = 13,
		LB = 14,
		MB = 0,
		NB = 13
	}
}
