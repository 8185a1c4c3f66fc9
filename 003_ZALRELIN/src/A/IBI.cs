namespace A
{
	/// <summary>
	/// Each value is a single bit, so values combine with bitwise OR. BB and DB are skipped.
	/// </summary>
	public enum IBI
	{
		I = 0x0,
		Z = 0x1,
		AB = 0x2,
		BB = 0x4,
		CB = 0x8,
		DB = 0x10,
		EB = 0x20,
		FB = 0x40,
		GB = 0x80,
		HB = 0x100,
		IB = 0x200,
		JB = 0x400,
		KB = 0x800,
		LB = 0x1000,
		MB = 0x2000,
		NB = 0x4000,
		OB = 0x8000,
		PB = 0x10000,
		QB = 0x20000,
		RB = 0x40000,
		SB = 0x80000,
		TB = 0x100000,
		UB = 0x200000,
		VB = 0x400000,
		WB = 0x800000,
		XB = 0x1000000,
		YB = 0x2000000,
		ZB = 0x4000000,
		AC = 0x8000000,
		CC = 0x10000000,
		EC = 0x20000000,
		/// <summary>
		/// The highest value is 0x40000000, so the sign bit is never used.
		/// </summary>
		FC = 0x40000000
	}
}
