namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// How an image is fitted into a thumbnail slot: Fit keeps the whole image and letterboxes
    /// it, Adjust crops it to the slot's aspect ratio.
    /// </summary>
    public enum ThumbSizeMode
    {
        Fit,
        Adjust,
    }
}
