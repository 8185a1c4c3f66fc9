/*
 * Lists MPEG output formats. Default, Mpeg1 and Unknown all equal 0, and HighDefinition equals Hdv
 * at 13.
 */
using A;

namespace MobileDevice
{
	/// <summary>
	/// 视频格式
	/// </summary>
	public enum MpegFormat
	{
		Default = 0,
		Mpeg1 = 0,
		Mpeg2 = 1,
		Mpeg1Ntsc = 101,
		Mpeg1Cdxa = 2,
		Mpeg1Vsc = 3,
		Vcd = 4,
		VcdNtsc = 104,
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
