namespace ZALRELIN.Device
{
    /// <summary>
    /// Each value is taken from DeviceConnectionStatus so the two enums convert by cast: Online is
    /// 3, Freeze is 7.
    /// </summary>
    public enum DeviceConnectToStatus
    {
        /// <summary>
        /// Depends on DeviceConnectionStatus.Online staying at 3.
        /// </summary>
        Online = (int)DeviceConnectionStatus.Online,

        /// <summary>
        /// 手机冻结。
        /// 我们连接到手机，我们仅能得到一个纯净 offline 状态。
        /// </summary>
        Freeze = (int)DeviceConnectionStatus.Freeze,
    }
}
