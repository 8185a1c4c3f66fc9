using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IPlaylists : IEnumerable<IPlaylist>
    {
        int Count { get; }
        IPlaylist Find(object id);
        bool Contains(IPlaylist value);
        void Clear();
        bool Remove(IPlaylist value);
        void RemoveAt(int index);
        IPlaylist this[int index] { get; }
        MobileSyncMethods SupportSyncMethods { get; }
        IPlaylist Add(string name);
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
    }
}
