namespace ZALRELIN.Device
{
    /// <summary>
    /// Camera is 0 and so is the default.
    /// </summary>
    public enum PhotoType
    {
        Camera,
        AllPhotos,
    }
}
