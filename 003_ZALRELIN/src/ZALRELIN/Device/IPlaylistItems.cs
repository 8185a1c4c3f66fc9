using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IPlaylistItems : IEnumerable<IPlaylistItem>
    {
        int Count { get; }
        IPlaylistItem Add(object mediaId);
        bool Contains(IPlaylistItem value);
        void Clear();
        bool Remove(IPlaylistItem value);
        void RemoveAt(int index);
        IPlaylistItem this[int index] { get; }
        IPlaylistItem FindById(object id);
        bool RemoveById(object id);
    }
}
