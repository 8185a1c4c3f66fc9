namespace ZALRELIN.Device
{
    using System;

    /// <summary>
    /// Except for Unknown and OK, every value mirrors a Windows Configuration Manager problem code
    /// from NativeMethods.
    /// </summary>
    public enum DeviceNodeStatus
    {
        /// <summary>
        /// Unknown is -1 so it cannot clash with any problem code, all of which are at least 0.
        /// </summary>
        Unknown = -1,// 未知

        /// <summary>
        /// 无问题
        /// </summary>
        OK = 0,

        // CM_PROB_NOT_CONFIGURED
        /// <summary>
        /// 未配置
        /// </summary>
        NotConfured = NativeMethods.CM_PROB_NOT_CONFIGURED,

        // CM_PROB_NEED_RESTART (not found in headers)
        /// <summary>
        /// 须重启
        /// </summary>
        NeedRestart = NativeMethods.CM_PROB_NEED_RESTART,

        /// <summary>
        /// (obsoleted) Use <see cref="NeedRestart"/>.
        /// </summary>
        [Obsolete]
        NeedReboot = NativeMethods.CM_PROB_NEED_RESTART,

        // CM_PROB_DISABLED
        /// <summary>
        ///  禁用
        /// </summary>
        Disabled = NativeMethods.CM_PROB_DISABLED,

        // CM_PROB_WILL_BE_REMOVED
        /// <summary>
        /// 设备将被移除
        /// </summary>
        WillBeRemoved = NativeMethods.CM_PROB_WILL_BE_REMOVED,

        /// <summary>
        /// 弹出备用
        /// </summary>
        HeldForEject = NativeMethods.CM_PROB_HELD_FOR_EJECT,

        // CM_PROB_FAILED_INSTALL
        /// <summary>
        /// 驱动安装有错误
        /// </summary>
        FailedInstall = NativeMethods.CM_PROB_FAILED_INSTALL,
        // CM_PROB_REINSTALL
        /// <summary>
        /// 须重新安装
        /// </summary>
        ReInstall = NativeMethods.CM_PROB_REINSTALL,
        
        /// <summary>
        /// 驱动先前卸载失败
        /// </summary>
        DriverFailedPriorUnload = NativeMethods.CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD,

        /// <summary>
        /// Driver failed to load, problem code 39.
        /// </summary>
        DriverFailedLoad = NativeMethods.CM_PROB_DRIVER_FAILED_LOAD,
        
        /// <summary>
        /// 设备不存在
        /// </summary>
        DeviceNotThere = NativeMethods.CM_PROB_DEVICE_NOT_THERE,

        /// <summary>
        /// 设备启动有错误
        /// </summary>
        FailedStart = NativeMethods.CM_PROB_FAILED_START,

        /// <summary>
        /// 等待依存服务
        /// </summary>
        WaitingOnDependency = NativeMethods.CM_PROB_WAITING_ON_DEPENDENCY,

        /// <summary>
        /// 驱动程序未签名
        /// </summary>
        UnsignedDriver = NativeMethods.CM_PROB_UNSIGNED_DRIVER,
        // Names other versions' files give the members above.
        Success = OK, Normal = OK, Started = OK, Enabled = OK, StartedNoFilter = OK, Ready = OK, ReadyUse = OK,
        Online = OK, Desired = OK,
        HaveProblemNeedReset = NeedRestart,
        DriverLoadFailed = DriverFailedLoad,
        FailInstall = FailedInstall,
        DeviceDisabled = Disabled,
        DeviceNotExist = DeviceNotThere, Offline = DeviceNotThere,
        Eject = HeldForEject, Ejected = HeldForEject,
        // Members only other versions' files name.
        Corrupt = 0x1000, DevicePending = 0x1001, DeviceHasProblem = 0x1002, NoJreRuntime = 0x1003,
        NoAndroidDriver = 0x1004, UsbDebugModeNotOpened = 0x1005, TransferProcfileNotExist = 0x1006,
        ToolkitInvalid = 0x1007, IOSApplePodsNotInstalled = 0x1008, UsbDriverNotInstalled = 0x1009,
        NoIosDriver = 0x100A, USBDebugMode = 0x100B, IosDeviceNotReady = 0x100C,
    }
}
