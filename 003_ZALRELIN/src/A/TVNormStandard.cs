namespace A
{
	/// <summary>
	/// The values run from 0 to 5 with no gaps.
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
