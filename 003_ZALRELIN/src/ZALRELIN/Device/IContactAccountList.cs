using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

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
