using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IContactGroupList : IEnumerable<IContactGroup>
    {
        int Count { get; }
        IContactGroup this[int index] { get; }
        void RemoveAt(int index);
        IContactGroup Find(string name);
        IContactGroup Add();
    }
}
