namespace ZALRELIN.Device
{
    /// <summary>
    /// 用于指示执行清除过程中的步骤变化事件。
    /// </summary>
    public delegate void WipeStepChangedEventHandler(object sender, WipeStepChangedEventArgs e);
}
