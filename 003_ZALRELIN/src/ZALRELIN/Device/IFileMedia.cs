using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileMedia : IBaseMedia, IMobileItemSync
    {
        string FileName { get; }
        string Path { get; }
        string Extension { get; }
        string MimeType { get; }
        StoreMedium StoreMedium { get; }
        MediaAttributes Attributes { get; }
        Stream Open(FileStreamAccess mode, FileOptions options);
        IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState);
        IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState);
        IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState);
        IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState);
        void Delete();
    }
}
