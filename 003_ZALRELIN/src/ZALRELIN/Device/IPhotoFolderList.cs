using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IPhotoFolderList : IEnumerable<IPhotoFolder>
    {
        int Count { get; }
        IPhotoFolder CameraFolder { get; }
        IPhotoFolder Add(string path, MediaFolderCategory category);
        IPhotoFolder Find(string path);
        IPhotoFolder this[int index] { get; }
        void Clear();
        bool Remove(IPhotoFolder value);
        void RemoveAt(int index);
        void RejectChanges();
    }
}
