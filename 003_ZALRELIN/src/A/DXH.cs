namespace A
{
	/// <summary>
	/// Several pairs share values: I, Z and MB are 0, and KB and NB are 13.
	/// </summary>
	public enum DXH
	{
		I = 0,
		Z = 0,
		AB = 1,
		BB = 0x65,
		CB = 2,
		DB = 3,
		EB = 4,
		FB = 0x68,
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
