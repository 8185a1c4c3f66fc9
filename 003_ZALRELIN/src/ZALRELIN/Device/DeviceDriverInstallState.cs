namespace ZALRELIN.Device
{
    /// <summary>
    /// None (0) is the default before any install state is known.
    /// </summary>
    public enum DeviceDriverInstallState
    {
        /// <summary>
        /// 未知
        /// </summary>
        None,

        /// <summary>
        /// 已安装
        /// </summary>
        Installed,
        
        /// <summary>
        /// 正在安装
        /// </summary>
        Installing,

        /// <summary>
        /// 需要重装
        /// </summary>
        NeedsReinstall,
        
        /// <summary>
        /// 安装失败
        /// </summary>
        FailedInstall,

        /// <summary>
        /// 安装完毕
        /// </summary>
        FinishInstall,
    }
}
