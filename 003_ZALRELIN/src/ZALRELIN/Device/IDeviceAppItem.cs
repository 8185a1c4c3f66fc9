using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IDeviceAppItem
    {
        IAppdataDirectoryList Appdatas { get; }
        int Id { get; }
        string PackageName { get; }
        string DisplayName { get; }
        byte[] IconData { get; }
        string Version { get; }
        int VersionCode { get; }
        long CacheSize { get; }
        long DataSize { get; }
        long Memory { get; }
        IDictionary<string, string> Permissions { get; }
        IAsyncTask Put(IFileProvider source, AppInstallMedia appInstallMedia, AppInstallOptions options, SyncCompletedHandler completed, object userState);
        void Delete();
        IAsyncTask Save(SyncItemCompletedHandler callback, object userState);
        bool IsSystem { get; }
        long Size { get; }
        string Path { get; }
        IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState);
        void RejectChanges();
    }
}
