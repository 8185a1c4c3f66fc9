namespace A
{
	public enum VideoResizeStyle
	{
		None = -1,
		Stretch = 0,
		CropKeepAspect = 1,
		LetterboxKeepAspect = 2,
		FullScreenQuarter = 3,
		FullScreenFull = 4,
		FullScreenFullTv = 5
	}
}
