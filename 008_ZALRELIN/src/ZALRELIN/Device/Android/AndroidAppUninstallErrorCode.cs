using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// Values are shifted one above the install codes for the same names, so the two enums cannot
	/// be cast into each other.
	/// </summary>
	public enum AndroidAppUninstallErrorCode
	{

		/// <summary>
		/// 未知错误。
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// 默认状态码，表示 App 操作成功。
		/// </summary>
		Default = 0,

		/// <summary>
		/// 应用被首次安装时的确认对话框（Windows Phone 上不存在）或应用安装包中包含了敏感 APIs。
		/// </summary>
		Confirm = 2,

		/// <summary>
		/// 设备离线。
		/// </summary>
		DeviceOffline = 3,

		/// <summary>
		/// 设备不存在。
		/// </summary>
		DeviceNotExists = 4,

        /// <summary>
        /// 预制无法删除：没有权限
        /// </summary>
        SystemAppNoRoot = 5,

        /// <summary>
        /// 预制无法删除：删除失败
        /// </summary>
        SystemAppDeleteApkFailed = 6,

        /// <summary>
        /// 预制无法删除：remount /system /data 失败
        /// </summary>
        RemountBlockFailed = 7
	}
}
