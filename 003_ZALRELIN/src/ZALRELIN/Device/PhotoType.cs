namespace ZALRELIN.Device
{
    /// <summary>
    /// Camera is 0 and so is the default.
    /// </summary>
    public enum PhotoType
    {
        Camera,
        AllPhotos,
        // Names other versions' files give the members above.
        Usual = Photo, JPEG = Photo,
        // Members only other versions' files name.
        Photo = 2, Video = 3,
    }
}
