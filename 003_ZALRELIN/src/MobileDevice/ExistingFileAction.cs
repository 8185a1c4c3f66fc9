using A;

namespace MobileDevice
{
	/// <summary>
	/// 待处理文件的操作
	/// </summary>
	public enum ExistingFileAction
	{
		/// <summary>
		/// 如果已经存在则不覆盖，直接返回成功
		/// </summary>
		SkipIfExists = 0,
		/// <summary>
		/// 如果已经存在则覆盖保存
		/// </summary>
		Overwrite = 1,
		/// <summary>
		/// 如果已经存在则不覆盖，直接返回失败
		/// </summary>
		FailIfExists = 2
	}
}
