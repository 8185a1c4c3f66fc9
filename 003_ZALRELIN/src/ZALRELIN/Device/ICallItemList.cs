using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICallItemList : IEnumerable<ICallItem>, IMobileSync
    {
        ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype);
        int Count { get; }
        ICallItem this[int index] { get; }
        void Clear();
        bool Remove(ICallItem value);
        void RemoveAt(int index);
        bool Contains(ICallItem value);
    }
}
