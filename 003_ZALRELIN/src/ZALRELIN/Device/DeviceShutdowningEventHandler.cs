namespace ZALRELIN.Device
{
    /// <summary>
    /// 用于表示手机即将关闭的事件。
    /// </summary>
    public delegate void DeviceShutdowningEventHandler(object sender, DeviceShutdowningEventArgs e);
}
