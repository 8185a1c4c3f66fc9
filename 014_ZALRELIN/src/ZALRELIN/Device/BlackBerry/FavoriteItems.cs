/*
 * The photos of one favorites folder. Add builds a FavoriteItem for the owning folder with order
 * 0, FindById walks the list for a matching composite key, and the object-typed interface members
 * unbox their arguments before calling the typed ones. RemoveById throws NotSupportedException,
 * and the other explicit members forward to the base list.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry
{
    class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        Favorite owner;

        internal FavoriteItems(Favorite owner)
        {
            this.owner = owner;
        }
        #region IFavoriteItems 成员

        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            // Both arguments must be boxed ints, or the casts throw InvalidCastException.
            return Add((int)folderId, (int)photoId);
        }

        public IFavoriteItem Add(int folderId, int photoId)
        {
            IFavoriteItem item = new FavoriteItem(owner, folderId, photoId);
            this.Add(item);
            return item;
        }

        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            // id must be a boxed FavoriteItemId, such as the value IFavoriteItem.Id gives.
            return FindById((FavoriteItem.FavoriteItemId)id);
        }

        public IFavoriteItem FindById(FavoriteItem.FavoriteItemId id)
        {
            foreach (var item in this)
            {
                // Matches only when the photo and folder ids both agree; the first match wins, and
                // null means none.
                if ((FavoriteItem.FavoriteItemId)item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public bool RemoveById(object id)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region IFavoriteItems 成员

        bool IFavoriteItems.Contains(IFavoriteItem value)
        {
            return base.Contains(value);
        }

        void IFavoriteItems.Clear()
        {
            base.Clear();
        }

        bool IFavoriteItems.Remove(IFavoriteItem value)
        {
            return base.Remove(value);
        }

        void IFavoriteItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteItem IFavoriteItems.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
