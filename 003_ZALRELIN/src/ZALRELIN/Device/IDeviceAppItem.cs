using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IDeviceAppItem : IFileMedia
    {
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
        bool IsSystem { get; }
        void RejectChanges();
    }
}
