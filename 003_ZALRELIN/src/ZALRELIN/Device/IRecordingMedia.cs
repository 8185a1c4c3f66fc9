namespace ZALRELIN.Device
{
    /// <summary>
    /// A voice recording on the device.
    /// </summary>
    public interface IRecordingMedia : IPlayableMedia
    {
    }
}
