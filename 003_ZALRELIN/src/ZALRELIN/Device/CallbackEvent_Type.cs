namespace ZALRELIN.Device
{    
    /// <summary>
    /// Connection events start at 1; the VerifyApp group is pinned at 32 so new connection values
    /// can be added below it without shifting those codes.
    /// </summary>
    public enum CallbackEvent_Type
    {
        #region connect event
        /// <summary>
        /// 开始重启。
        /// </summary>
        kDeviceWillReboot = 1,
        /// <summary>
        /// 完成重启。
        /// </summary>
        kDeviceDoneReboot,
        /// <summary>
        /// 设备将断开。
        /// </summary>
        kDeivceWillDisconnected,
        /// <summary>
        /// 设备重新连接。
        /// </summary>
        kDeivceReconnected,
        /// <summary>
        /// 设备将要授权Shell权限。
        /// </summary>
        kDeviceWillRequestAdbShellAuth,
        /// <summary>
        /// 完成Shell权限授权。
        /// </summary>
        kDeviceDoneRequestAdbShellAuth,
        /// <summary>
        /// 等待设备USB调试授权
        /// </summary>
        kDeivceWaitForUSBDebugAuth,
        /// <summary>
        /// 设备失效（离线，伪装等）
        /// </summary>
        kDeviceIsOffline,
        /// <summary>
        /// Waiting for the device to connect; it takes the next value after kDeviceIsOffline.
        /// </summary>
        kDeviceWaitForConnected,
        
        #endregion
        
        /// <summary>
        /// Root method start and end events; their values follow the connection group
        /// automatically, so inserting above them renumbers them.
        /// </summary>
        kRootMethodBegin,
        kRootMethodEnd,
        
        /// <summary>
        /// Download progress notice; its value must stay below 32 to avoid colliding with
        /// kVerifyAppDisplay.
        /// </summary>
        kDownloadProgress,
        
        #region VerifyApp
        /// <summary>
        /// 出现Verify Apps Reminder弹框.
        /// </summary>
        kVerifyAppDisplay = 32,

        /// <summary>
        /// 消失Verify Apps Reminder弹框.
        /// </summary>
        kVerifyAppDisappear,

        /// <summary>
        /// Disable操作失败.
        /// </summary>
        kVerifyAppFailure,
        #endregion
    }
}
