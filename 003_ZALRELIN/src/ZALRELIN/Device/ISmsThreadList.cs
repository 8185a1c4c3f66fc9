using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ISmsThreadList : IEnumerable<ISmsThread>, IMobileSync
    {
        object SyncRoot { get; }
        void RejectChanges();
        int Count { get; }
        ISmsThread Find(int id);
        ISmsThread Add(int id, string[] numbers, DateTime lastTime);
        ISmsThread Add(int id);
        ISmsThread this[int index] { get; }
        void Clear();
        bool Remove(ISmsThread value);
        void RemoveAt(int index);
        void CopyTo(ISmsThread[] array, int arrayIndex);
        ISmsThread Find(string[] numbers);
    }
}
