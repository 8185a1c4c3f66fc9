namespace ZALRELIN.Device
{
    /// <summary>
    /// 手机建立过程中的每个步骤。
    /// </summary>
    public enum ConnectionStep
    {
        /// <summary>
        /// 无。
        /// </summary>
        None,

        /// <summary>
        /// Helper daemon lifecycle steps, in the order they occur.
        /// </summary>
        StopDaemon,
        StartDaemon,
        StartSession,
        /// <summary>
        /// Daemon update; ConfirmUpdateDaemon is used when the user must approve it.
        /// </summary>
        UpdateDaemon,

        /// <summary>
        /// Android 手机改变了 settings, 改变了来源请求。
        /// </summary>
        NeedAllowUnknownSource,

        /// <summary>
        /// 需要用户确认更新。
        /// </summary>
        ConfirmUpdateDaemon,

        /// <summary>
        /// 数据装载中。
        /// iPhone 正在从手机端装载数据库;
        /// Android 正在加载启动程序。
        /// </summary>
        Loading,

        /// <summary>
        /// 数据装载完成。
        /// </summary>
        Loaded,

        /// <summary>
        /// 全部完成。
        /// </summary>
        Finished,
        // Members only other versions' files name.
        AndroidAuthDialog = 10, DaemonConnect = 11, ReadyGetAuthenticationRequest = 12, ConnectionSuccess = 13,
        WaitReady = 14, DeviceReady = 15, InitializingDevice = 16, DevicePrepared = 17,
        DebugEngineServerConnecting = 18, DebugEngineServerConnected = 19, StopShutdownServer = 20,
        StopDebugEngineServer = 21,
    }
}
