namespace ZALRELIN.Device
{
    /// <summary>
    /// WaitUtilReady 函数退出时指出的状态。
    /// </summary>
    public enum WaitReadyState
    {
        // 起始状态。
        /// <summary>
        /// 连上。尚未 Online。
        /// </summary>
        Exists = 1,

        // 当用户选择。
        Online,

        // 当用户选择。
        Connected,

        // 当用户选择。
        Freeze,

        // 当执行 Device.WaitForReconnect 时。

        /// <summary>
        /// 重新连接上。
        /// </summary>
        Reconnect,
        // Names other versions' files give the members above.
        Arrived = Exists,
        WaitPaired = Online, AuthTip = Online,
        WaitEscrow = Connected, Tip = Connected, FullyConnected = Connected,
        // Members only other versions' files name.
        VSStudio = 6, WaitMtpReady = 7, MoreReady = 8, SuitReady = 9,
    }
}
