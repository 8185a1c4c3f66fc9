using System.Collections.Generic;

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
        IVideo Add(string destFileName, MediaCategoryType category);
    }
}
