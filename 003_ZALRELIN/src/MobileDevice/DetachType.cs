using A;

namespace MobileDevice
{
	/// <summary>
	/// 分离类型
	/// </summary>
	public enum DetachType
	{
		/// <summary>
		/// 文件已经存在
		/// </summary>
		FileExists = 0,
		/// <summary>
		/// FileExists takes 0, so a zero-initialised value does not mean success.
		/// </summary>
		Succeeded = 1,
		Failed = 2
	}
}
