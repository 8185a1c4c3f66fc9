namespace A
{
	/// <summary>
	/// Several pairs share values: Default, Mpeg1 and Unknown are 0, and Hdv and HighDefinition are 13.
	/// </summary>
	public enum MpegFormat
	{
		Default = 0,
		Mpeg1 = 0,
		Mpeg2 = 1,
		Mpeg1Ntsc = 0x65,
		Mpeg1Cdxa = 2,
		Mpeg1Vsc = 3,
		Vcd = 4,
		VcdNtsc = 0x68,
		Svcd = 8,
		Dvd = 10,
		DvdNtsc = 11,
		Dvb = 12,
		Hdv = 13,
		Avchd = 14,
		Unknown = 0,
		HighDefinition = 13
	}
}
