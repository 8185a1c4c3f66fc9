using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ISmsItemList : IEnumerable<ISmsItem>, IMobileReadSync
    {
        int Count { get; }
        ISmsItem Find(int id);
        ISmsItem Add(SmsType smsType, string number, string body);
        ISmsItem this[int index] { get; }
        void Clear();
        bool Remove(ISmsItem value);
        void RemoveAt(int index);
    }
}
