using System.Drawing;
using System.IO;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The iPhone's files through its file service, by device path ("/DCIM/100APPLE/IMG_0001.JPG"):
    /// the device's file manager, and the file system of its base device.
    /// </summary>
    internal class FileManager : IFileManager, IFileSystem
    {
        private static readonly DevicePath devicePath = new DevicePath();
        private readonly AMDevice device;

        public FileManager(AMDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The phone's paths use the slash.
        /// </summary>
        private class DevicePath : IDevicePath
        {
            public string Combine(string path1, string path2)
            {
                return UnixPath.Combine(path1, path2);
            }
        }

        #region IFileManager Members

        public IDevicePath Path
        {
            get { return devicePath; }
        }

        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            return device.FileService.Open(deviceFile, mode, options);
        }

        public bool Delete(string path)
        {
            return device.FileService.DeleteFile(path);
        }

        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return device.FileService.PutFile(deviceFile, source, completed, userState);
        }

        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return device.FileService.GetFile(deviceFile, storage, completed, userState);
        }

        /// <summary>
        /// The file service makes no thumbnails: the task ends without one.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, string deviceFile, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        #endregion

        #region IFileSystem Members

        public Stream Open(string path, OpenMode mode)
        {
            return mode == OpenMode.ReadOnly ? device.FileService.OpenRead(path) : device.FileService.Create(path);
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
