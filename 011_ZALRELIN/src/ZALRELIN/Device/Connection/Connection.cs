using System.IO.Ports;


using ZALRELIN.Net;
using ZALRELIN.Common;
using ZALRELIN.Common.DataCollect;

namespace ZALRELIN.Device.Connection
{
	/// <summary>
	/// Where a driver actually came from. The preference enum below also has Cloud and LocalForce.
	/// </summary>
	public enum DriverLocation
	{
		Local,
		Remote,
	}

	/// <summary>
	/// PreferLocal and Min share Local's value 0, and Max shares Cloud's value 2, so a switch
	/// cannot give them separate cases. LocalForce is 3, above Max, so a Min..Max range check
	/// leaves it out.
	/// </summary>
	public enum PreferredDriverLocation
	{
		/// <summary>
		/// Local disk
		/// </summary>
		Local,
		/// <summary>
		/// Remote server
		/// </summary>
		Remote,
		/// <summary>
		/// Cloud
		/// </summary>
		Cloud,
		/// <summary>
		/// Local disk only: the driver database is not consulted
		/// </summary>
		LocalForce,
		/// <summary>
		/// Same as Local: a local driver first (the other version's name)
		/// </summary>
		PreferLocal = Local,
		/// <summary>
		/// Same as Local
		/// </summary>
		Min = Local,
		/// <summary>
		/// Same as Cloud
		/// </summary>
		Max = Cloud,
	}
}

namespace ZALRELIN.Device.Connection
{
	#region DataCollectorKeys
	/// <summary>
	/// Unnumbered, so values follow declaration order with Unknown = 0.
	/// </summary>
	enum DeviceOSPlatform
	{
		Unknown,
		Android,
		iOS,
		Symbian,
		Windows,
		BlackBerry,
		MTK,
		Backup,
		iPod
	}
	

	/// <summary>
	/// 连接过程中需要统计的所有key值
	/// </summary>
	[System.Reflection.Obfuscation]
	public enum ConnectionDataCollectorKeys
	{
		#region 设备信息
		/// <summary>
		/// 操作系统名
		/// </summary>
		os_name,
		/// <summary>
		/// 操作系统版本
		/// </summary>
		os_version,
		/// <summary>
		/// 操作系统build版本
		/// </summary>
		os_version_build,
		/// <summary>
		/// 操作系统位数
		/// </summary>
		os_bits,
		/// <summary>
		/// 设备平台
		/// </summary>
		Device_Platform,
		/// <summary>
		/// 设备UDID
		/// </summary>
		Device_UDID,
		/// <summary>
		/// 设备硬件ID
		/// </summary>
		Device_HardID,
		/// <summary>
		/// VID
		/// </summary>
		Device_VID,
		/// <summary>
		/// PID
		/// </summary>
		Device_PID,
		/// <summary>
		/// 设备版本
		/// </summary>
		Device_Version,
		/// <summary>
		/// 设备product
		/// </summary>
		Device_Brand,
		/// <summary>
		/// 设备MODEL
		/// </summary>
		Device_Model,
		/// <summary>
		/// 连接类型
		/// </summary>
		Connect_Type,
		/// <summary>
		/// 当前的连接状态
		/// </summary>
		Connect_Status,
		/// <summary>
		/// 当前连接步骤
		/// </summary>
		Connect_Step,
		/// <summary>
		/// 连接中的描述信息
		/// </summary>
		Connect_Info,
		/// <summary>
		/// adb的连接状态
		/// </summary>
		Connect_AdbStatus,
		/// <summary>
		/// 连接前的状态
		/// </summary>
		Connect_PrepareStatus,
		/// <summary>
		/// 是否是手动断开
		/// </summary>
		Connect_Cancel,
		/// <summary>
		/// 连接一次设备的时间
		/// </summary>
		Connect_Time,
		Connect_Sign,
		/// <summary>
		/// 连接一次时的结果:有三种结果 连接成功，connect,retry,cancel
		/// </summary>
		Connect_Result,
		/// <summary>
		/// iOS连接前的检查结果
		/// </summary>
		IOS_ConnectPrepareCheck,
		#endregion

		#region 各种步骤
		/// <summary>
		/// Members are unnumbered, so inserting a key anywhere shifts the integer value of every
		/// key after it.
		/// </summary>
		Step_Check,
		Step_USBDebug,
		Step_Auth,
		Step_General_DownDriver,
		Step_General_InstallDriver,
		Step_Cloud_DownDriver,
		Step_Cloud_InstallDriver,
		Step_DaemonInstall,
		Step_DaemonConnect,
		#endregion

		#region demon信息
		/// <summary>
		/// daemon &pc suite 名称，如 handy daemon,moto wuaprotocol
		/// </summary>
		DaemonName,
		/// <summary>
		/// daemon &pc suite 版本
		/// </summary>
		DaemonVersion,
		/// <summary>
		/// DaemonInfo 内部连接协议版本，一个daemon版本 对应2个协议版本，比如 versionmin，和versionmax
		/// </summary>
		ConnectionVersion,
		#endregion
	}
	#endregion
}
