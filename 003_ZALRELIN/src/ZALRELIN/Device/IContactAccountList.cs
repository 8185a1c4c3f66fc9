using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactAccountList : IEnumerable<IContactAccount>
    {
        int Count { get; }
        IContactAccount Add();
        void Add(IContactAccount account);
        IContactAccount this[int index] { get; }
        void RemoveAt(int index);
    }
}
