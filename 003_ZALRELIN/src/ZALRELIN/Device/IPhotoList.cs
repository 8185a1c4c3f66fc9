using System;
using System.Collections.Generic;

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
        IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime);
    }
}
