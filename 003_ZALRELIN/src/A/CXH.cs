namespace A
{
	/// <summary>
	/// The values run from 0 to 5 with no gaps.
	/// </summary>
	public enum CXH
	{
		I = 0,
		Z = 1,
		AB = 2,
		BB = 3,
		CB = 4,
		DB = 5
	}
}
