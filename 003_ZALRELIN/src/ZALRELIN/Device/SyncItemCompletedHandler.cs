namespace ZALRELIN.Device
{
    /// <summary>
    /// 用于表示同步项完成回调。
    /// </summary>
    /// <param name="sender">消息发送者.</param>
    /// <param name="e">消息参数.</param>
    public delegate void SyncItemCompletedHandler(object sender, SyncItemCompletedEventArgs e);
}
