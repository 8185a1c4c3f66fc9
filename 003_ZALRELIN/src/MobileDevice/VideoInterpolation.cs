using A;

namespace MobileDevice
{
	/// <summary>
	/// 视频插补值
	/// </summary>
	public enum VideoInterpolation
	{
		/// <summary>
		/// 无插值，丢失不一致的
		/// </summary>
		None = 0,
		/// <summary>
		/// 双交织，半帧率
		/// </summary>
		DoubleInterlaceHalfRate = 1,
		/// <summary>
		/// 双交织，全帧率
		/// </summary>
		DoubleInterlaceFullRate = 2,
		/// <summary>
		/// 双交织，全帧率，半高度
		/// </summary>
		DoubleInterlaceFullRateHalfHeight = 3,
		/// <summary>
		/// 复合，半帧率
		/// </summary>
		BlendHalfRate = 4,
		/// <summary>
		/// 复合，全帧率
		/// </summary>
		BlendFullRate = 5
	}
}
