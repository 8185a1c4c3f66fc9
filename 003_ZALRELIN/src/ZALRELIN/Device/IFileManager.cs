using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileManager
    {
        IDevicePath Path { get; }
        Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options);
        bool Delete(string path);
        IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState);
        IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState);
        IAsyncTask GetThumbnail(IFileConsumer storage, string deviceFile, Size resolution, SyncCompletedHandler completed, object userState);
    }
}
