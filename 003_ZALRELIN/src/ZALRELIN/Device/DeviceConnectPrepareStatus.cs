namespace ZALRELIN.Device
{
    using System;
    
    /// <summary>
    /// 表示驱动安装标志。
    /// </summary>
    [Flags]
    public enum DeviceConnectPrepareStatus // 是否需要设置安装。
    {
        /// <summary>
        /// Bit flags; a device is ready only when all four bits are set.
        /// </summary>
        None = 0,
        DriverOk = 0x01,
        DeviceInterfaceOk = 0x02,
        ServiceOk = 0x04,
        SoftwareOk = 0x08, // 手机端软件安装成功
        /// <summary>
        /// AllOk is 0x0F, that is, DriverOk, DeviceInterfaceOk, ServiceOk and SoftwareOk combined
        /// (1+2+4+8).
        /// </summary>
        AllOk = 0x0F,
    }
}
