using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IVideoFolderList : IEnumerable<IVideoFolder>
    {
        int Count { get; }
        IVideoFolder CameraFolder { get; }
        void Clear();
        bool Remove(IVideoFolder value);
        void RemoveAt(int index);
        IVideoFolder this[int index] { get; }
        IVideoFolder Find(string path);
        IVideoFolder Add(string path, MediaFolderCategory category);
    }
}
