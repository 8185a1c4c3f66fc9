using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IPhotoList : IEnumerable<IPhoto>
    {
        int Count { get; }
        IPhoto this[int index] { get; }
        void Clear();
        bool Remove(IPhoto value);
        void RemoveAt(int index);
        IPhoto Find(object id);
        IPhoto Add(string destFileName);
    }
}
