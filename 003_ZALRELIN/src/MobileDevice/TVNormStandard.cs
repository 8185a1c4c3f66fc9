/*
 * TV norm choices for video conversion, with Auto at 2 between the NTSC values and the PAL values.
 */
using A;

namespace MobileDevice
{
	/// <summary>
	/// 视频标准格式
	/// </summary>
	public enum TVNormStandard
	{
		Ntsc = 0,
		NtscFilm = 1,
		Auto = 2,
		Pal = 3,
		PalM = 4,
		PalN = 5
	}
}
