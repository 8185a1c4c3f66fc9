/*
 * Bit flags recording which connection prerequisites passed: driver, device interface, service and
 * phone-side software each own one bit, and many alias names share those four bits.
 */
namespace ZALRELIN.Device
{
    using System;
    
    /// <summary>
    /// 表示驱动安装标志。
    /// </summary>
    [Flags]
    public enum DeviceConnectPrepareStatus // 是否需要设置安装。
    {
        None = 0,
        DriverOk = 0x01,
        DeviceInterfaceOk = 0x02,
        ServiceOk = 0x04,
        SoftwareOk = 0x08, // 手机端软件安装成功
        /// <summary>
        /// AllOk is 0x01|0x02|0x04|0x08 = 0x0F; bits from 0x10 upward sit outside it, so a value
        /// also carrying RepluggedIn (0x200) is not equal to AllOk, and a full pass is tested with
        /// (value &amp; AllOk) == AllOk.
        /// </summary>
        AllOk = 0x0F,
        // Names other versions' files give the members above.
        ALL_PREPARE_OK = AllOk, All = AllOk, Ok = AllOk, Passed = AllOk, Able = AllOk, AllArgumentOK = AllOk,
        ConnectPrepared = AllOk, DeviceConnectSPrepared = AllOk,
        DeviceConnectNone = None, NoDevice = None,
        HasDriver = DriverOk, CheckDriver = DriverOk, DriverCheckDone = DriverOk,
        InstallAppleItunes = DriverOk,
        SupportUsb = DeviceInterfaceOk, ReadyUse = DeviceInterfaceOk, DeviceRecognized = DeviceInterfaceOk,
        InstallAppleSupportNetWork = DeviceInterfaceOk,
        DaemonInstalled = ServiceOk, CheckService = ServiceOk, HasServicesService = ServiceOk,
        InstallAppleMobileDeviceService = ServiceOk,
        HasSdCard = SoftwareOk, SDKExists = SoftwareOk, SDKCheckDone = SoftwareOk,
        InstallAppleApplicationSupport = SoftwareOk,
        // Members only other versions' files name.
        CheckDriverCount = 0x10, CheckServiceCount = 0x20, UsingVenderDriver = 0x40, IgnoreModification = 0x80,
        OfflineFixed = 0x100, RepluggedIn = 0x200, HasMdmDaemon = 0x400, HasServicesSession = 0x800,
    }
}
