namespace A
{
	/// <summary>
	/// The values run from 0 to 5 with no gaps.
	/// </summary>
	public enum VideoInterpolation
	{
		None = 0,
		DoubleInterlaceHalfRate = 1,
		DoubleInterlaceFullRate = 2,
		DoubleInterlaceFullRateHalfHeight = 3,
		BlendHalfRate = 4,
		BlendFullRate = 5
	}
}
