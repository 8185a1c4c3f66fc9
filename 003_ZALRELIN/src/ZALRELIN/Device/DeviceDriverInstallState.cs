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
        // Names other versions' files give the members above.
        Succeeded = Installed, InstallSucceed = Installed,
        Failed = FailedInstall, InstallFailed = FailedInstall,
        // Members only other versions' files name.
        Unsigned = 6, Signed = 7,
    }
}
