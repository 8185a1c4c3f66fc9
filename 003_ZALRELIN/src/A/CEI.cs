/*
 * Flags enum in which Z and AB both equal 0x2 and test as the same bit.
 */
using System;

namespace A
{
	[Flags]
	public enum CEI
	{
		I = 0x0,
		Z = 0x2,
		AB = 0x2,
		BB = 0x8,
		CB = 0x10,
		DB = 0x20
	}
}
