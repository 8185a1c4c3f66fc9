using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IPhoto
    {
        PhotoOrientation Orientation { get; }
        double Latitude { get; }
        double Longitude { get; }
        Size Resolution { get; }
        int Id { get; }
        void AcceptChanges();
        IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState);
        string Title { get; }
        string Extension { get; }
        long Size { get; }
        MediaCategoryType Category { get; }
    }
}
