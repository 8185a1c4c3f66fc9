namespace ZALRELIN.Device
{
    /// <summary>
    /// 用于 DeviceNodeInfo.ChangeState() 方法。
    /// </summary>
    public enum DeviceNodeStateChange
    {
        /// <summary>
        /// Values match the Windows SetupAPI DICS_ codes named in the comments, so they are passed
        /// through unchanged; keep them as they are.
        /// </summary>
        Enable = 1,	// DICS_ENABLE
        Disable = 2,	// DICS_DISABLE
        Start = 4,	// DICS_START
        Stop = 5,	// DICS_STOP
        Restart = 3,	// DICS_PROPCHANGE
    }
}
