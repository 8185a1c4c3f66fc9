namespace ZALRELIN.Device
{
    /// <summary>
    /// A photo folder or favorite album, as the photo classes of the device parts name it.
    /// </summary>
    public interface IPhotoAlbum
    {
    }
}
