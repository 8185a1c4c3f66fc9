using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ISmsItemList : IEnumerable<ISmsItem>
    {
        int Count { get; }
        ISmsItem Find(int id);
        ISmsItem Add(SmsType smsType, string number, string body);
        ISmsItem this[int index] { get; }
        void Clear();
        bool Remove(ISmsItem value);
        void RemoveAt(int index);
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
    }
}
