namespace ZALRELIN.Device
{
    /// <summary>
    /// The prompt a connection has last shown the user while it waits, so the same prompt is not
    /// raised twice; a connect that ends sets it back to Default.
    /// </summary>
    public enum DeviceConnectionTipStatus
    {
        Default,
        NeedUnlock,
        NeedReplug,
        WaitTrust,
    }
}
