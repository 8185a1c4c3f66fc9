using System.Drawing;

namespace ZALRELIN.Device
{
    /// <summary>How thoroughly a load reads the device.</summary>
    public enum SyncLoadKind
    {
        /// <summary>Reads again, dirty or not.</summary>
        SurelyForce = 0,
        /// <summary>Reads what is cheap to read: again only what is marked dirty.</summary>
        Quick = 1,
        /// <summary>Reads again what may have changed.</summary>
        Check = 2,
    }

    /// <summary>Whether a load task is started when it is made.</summary>
    public enum SyncTaskLoadState
    {
        None = 0,
        Start = 1,
    }

    /// <summary>A load that says how it runs and against which version of the data.</summary>
    public interface IMobileReadSyncEx : IMobileReadSync
    {
        IAsyncTask Load(SyncTaskLoadState taskState, SyncLoadKind loadKind, int currVersion, SyncCompletedHandler completed, object userState);
    }

    /// <summary>A folder of media (photos, videos, favorites) with a title and a thumbnail.</summary>
    public interface IBaseFolder
    {
        string Title { get; set; }
        MediaFolderCategory Category { get; }
        MediaAttributes Attributes { get; }
        IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState);
    }
}
