namespace ZALRELIN.Device
{
    /// <summary>
    /// 指定手机连接状态。
    /// </summary>
    public enum DeviceConnectionStatus
    {
        /// <summary>
        /// 不正常状态。
        /// 异步操作失败或开始前。
        /// </summary>
        None,

        /// <summary>
        /// 尚未连接手机
        /// </summary>
        Offline,

        /// <summary>
        /// 正在试图连接手机。
        /// </summary>
        Connecting,
        
        /// <summary>
        /// 手机已就绪。
        /// </summary>
        Online, // Online status must be 3.

        /// <summary>
        /// 手机处于休眠状态。
        /// </summary>
        Sleep,

        /// <summary>
        /// 手机需要经过授权。
        /// </summary>
        Auth,

        /// <summary>
        /// Android 手机在 recovery 模式下出现密码被锁时。
        /// </summary>
        Password,

        /// <summary>
        /// 手机冻结。
        /// 我们连接到手机，我们仅能得到一个纯净 offline 状态，
        /// 但手机在使用。我们可以实现看到这个信息。
        /// 这样我们知道手机没有失去响应。
        /// Caution: 在 Device.Connect()应用到安卓。
        /// </summary>
        /// <remarks>
        /// 诊断：我们可以通过手机调用Service.Query()是否有响应来判定是否冻结。
        ///   如果查询返回null，这表明我们得没有接收ADB本地主机的回应，则手机处于冻结状态。
        ///   如果返回值不为null，那么手机不冻结，并且正在装载连接所需的数据
        /// </remarks>
        Freeze,

        /// <summary>
        /// 手机处于recovery模式。
        /// </summary>
        Recovery,
        // Names other versions' files give the members above.
        Connected = Online, Normal = Online, DataConnected = Online,
        Disconnected = Offline, OffLine = Offline, Closed = Offline,
        Idle = None, Abort = None,
        WaitUnlock = Password, Locked = Password,
        WaitUnpaired = Auth,
        DeviceRemoved = Unplugged,
        // Members only other versions' files name.
        Ready = 9, WaitReady = 10, Debuggee = 11, NeedReplug = 12, Untrusted = 13, Destroyed = 14,
        Unplugged = 15, NoDriver = 16, DFUConnected = 17, Disable = 18, TooManyPswAttempts = 19,
        Disconnecting = 20, Pushing = 21, Recognizing = 22, Updating = 23,
    }
}
