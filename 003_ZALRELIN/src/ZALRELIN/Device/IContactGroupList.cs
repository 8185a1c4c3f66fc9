using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactGroupList : IEnumerable<IContactGroup>
    {
        int Count { get; }
        IContactGroup this[int index] { get; }
        void RemoveAt(int index);
        IContactGroup Find(string name);
        IContactGroup Add();
        IContactGroup Add(string name);
        IContactGroup Find(int id);
        void Add(IContactGroup group);
        void Clear();
    }
}
