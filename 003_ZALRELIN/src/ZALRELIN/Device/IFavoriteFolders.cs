using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IFavoriteFolders : IEnumerable<IFavoriteFolder>, IMobileSync
    {
        IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name);
        int Count { get; }
        IFavoriteFolder Find(object id);
        IFavoriteFolder this[int index] { get; }
        bool Contains(IFavoriteFolder value);
        void Clear();
        bool Remove(IFavoriteFolder value);
        void RemoveAt(int index);
    }
}
