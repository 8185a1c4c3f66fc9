using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IBookmarkList : IEnumerable<IBookmark>
    {
        int Count { get; }
        void RemoveAt(int index);
        void Clear();
        IBookmark this[int index] { get; }
    }
}
