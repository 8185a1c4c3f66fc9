using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICallItemList : IEnumerable<ICallItem>
    {
        int Count { get; }
        ICallItem this[int index] { get; }
        void Clear();
        bool Remove(ICallItem value);
        void RemoveAt(int index);
        bool Contains(ICallItem value);
    }
}
