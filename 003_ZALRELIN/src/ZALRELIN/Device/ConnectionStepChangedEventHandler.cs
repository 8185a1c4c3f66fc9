namespace ZALRELIN.Device
{
    /// <summary>
    /// 用于指示出手机建立过程中步骤变化事件。
    /// </summary>
    public delegate void ConnectionStepChangedEventHandler(object sender, ConnectionStepChangedEventArgs e);
}
