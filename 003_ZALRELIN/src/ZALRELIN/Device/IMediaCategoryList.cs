namespace ZALRELIN.Device
{
    /// <summary>
    /// The media categories of a media library.
    /// </summary>
    public interface IMediaCategoryList
    {
    }
}
