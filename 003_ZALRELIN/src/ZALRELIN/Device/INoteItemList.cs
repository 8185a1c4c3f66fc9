using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface INoteItemList : IEnumerable<INoteItem>
    {
        int Count { get; }
        void RemoveAt(int index);
        INoteItem this[int index] { get; }
    }
}
