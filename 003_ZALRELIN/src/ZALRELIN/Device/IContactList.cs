using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IContactList : IEnumerable<IContact>
    {
        IContact Add();
        IContact this[int index] { get; }
        void RemoveAt(int index);
        IContact Find(int id);
        IContact FindByNumber(string number);
        int Count { get; }
    }
}
