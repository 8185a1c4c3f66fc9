using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IVideoList : IEnumerable<IVideo>
    {
        int Count { get; }
        void Clear();
        bool Remove(IVideo value);
        void RemoveAt(int index);
        IVideo this[int index] { get; }
        IVideo Add(string destFileName);
    }
}
