using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IPlaylists : IEnumerable<IPlaylist>, IMobileListSync
    {
        int Count { get; }
        IPlaylist Find(object id);
        bool Contains(IPlaylist value);
        void Clear();
        bool Remove(IPlaylist value);
        void RemoveAt(int index);
        IPlaylist this[int index] { get; }
        IPlaylist Add(string name);
        void RejectChanges();
    }
}
