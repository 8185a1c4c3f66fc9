using A;

namespace MobileDevice
{
	/// <summary>
	/// None is -1, so a zero-initialised value means Stretch, not None.
	/// </summary>
	public enum VideoResizeStyle
	{
		/// <summary>
		/// 无调整
		/// </summary>
		None = -1,
		/// <summary>
		/// 拉伸
		/// </summary>
		Stretch = 0,
		/// <summary>
		/// 保持宽高比，剪切
		/// </summary>
		CropKeepAspect = 1,
		/// <summary>
		/// 保持宽高比全屏显示，两边留黑
		/// </summary>
		LetterboxKeepAspect = 2,
		/// <summary>
		/// 全屏，只取到图像的1/4
		/// </summary>
		FullScreenQuarter = 3,
		/// <summary>
		/// 全屏，只取到图像的100％
		/// </summary>
		FullScreenFull = 4,
		/// <summary>
		/// 全屏，只取到图像的100％，但高清电视输出时两边有留黑
		/// </summary>
		FullScreenFullTv = 5
	}
}
