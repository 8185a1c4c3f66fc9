namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Work run on a pool thread through BeginInvoke (a media file's read task).
    /// </summary>
    public delegate void VoidReturnHandler();
}
