using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactAccountList : IEnumerable<IContactAccount>
    {
        int Count { get; }
        IContactAccount Add();
        IContactAccount this[int index] { get; }
        void RemoveAt(int index);
    }
}
