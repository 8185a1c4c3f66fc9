namespace ZALRELIN.Device
{
    /// <summary>
    /// 用于指示出异步操作事件。
    /// </summary>
    public delegate void CancelableProgressChangedEventHandler(object sender, CancelableProgressChangedEventArgs e);
}
