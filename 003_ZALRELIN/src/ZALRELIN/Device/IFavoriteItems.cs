using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IFavoriteItems : IEnumerable<IFavoriteItem>
    {
        int Count { get; }
        IFavoriteItem Add(object folderId, object photoId);
        IFavoriteItem FindById(object id);
        IFavoriteItem this[int index] { get; }
        bool Contains(IFavoriteItem value);
        void Clear();
        bool Remove(IFavoriteItem value);
        void RemoveAt(int index);
        bool RemoveById(object id);
    }
}
