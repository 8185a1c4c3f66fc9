using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// A photo of an album: its orientation and where it was taken (latitude, longitude).
    /// </summary>
    public interface IAlbumPhoto : IPictureDimensions, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, ISyncItem, IThumbnailSource, IObjectIdentifiable
    {
        PhotoOrientation XN { get; }

        double YN { get; }

        double ZN { get; }
    }
}
