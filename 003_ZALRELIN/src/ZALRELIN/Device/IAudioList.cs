using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IAudioList : IEnumerable<IAudio>
    {
        int Count { get; }
        IAudio Find(string path);
        bool Contains(IAudio value);
        void Clear();
        bool Remove(IAudio value);
        void RemoveAt(int index);
        IAudio this[int index] { get; }
        IAudio Add(string destFileName);
        IAudio Find(object id);
        IAudio Add(string destFileName, MediaCategoryType category);
        void RejectChanges();
    }
}
