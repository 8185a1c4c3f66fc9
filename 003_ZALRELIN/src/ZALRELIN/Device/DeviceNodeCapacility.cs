namespace ZALRELIN.Device
{
    /// <summary>
    /// Capability bits; only these three are named, so other bits from the system may appear in a
    /// value.
    /// </summary>
    public enum DeviceNodeCapacility
    {
        /// <summary>
        /// No capability bits set.
        /// </summary>
        None = 0,

        /// <summary>
        /// 驱动支持 DICS_DISABLE/DICS_ENABLE。
        /// </summary>
        Disableable = 0x2000,

        /// <summary>
        /// 设备能移除，无需重启。
        /// </summary>
        Removable = 0x4000,

        /// <summary>
        /// 驱动认为设备被移除。
        /// 如果设备未连接，此标记可能不准确。
        /// </summary>
        WillBeRemoved = 0x00040000,
    }
}
