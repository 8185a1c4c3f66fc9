using System.Runtime.CompilerServices;

namespace A
{
    /// <summary>
    /// The photos of an album: found by id, removed one by one or all at once.
    /// </summary>
    public interface IAlbumPhotoCollection
    {
        IAlbumPhoto OD(object id);

        void Clear();

        bool RN(IAlbumPhoto item);

        void RemoveAt(int index);

        [IndexerName("SN")]
        IAlbumPhoto this[int index] { get; }
    }
}
