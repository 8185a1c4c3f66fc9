/*
 * Holds the photo entries of one favourite and creates, finds and removes them by their composite
 * id. Every item it creates gets the owning favourite as its parent, and lookups are linear scans.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.Collections.Generic;

    internal class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        private Favorite owner;

        internal FavoriteItems(Favorite owner)
        {
            this.owner = owner;
        }

        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            // Both ids must be boxed ints, or the casts throw InvalidCastException.
            return this.Add((int)folderId, (int)photoId);
        }

        public IFavoriteItem Add(int folderId, int photoId)
        {
            IFavoriteItem item = new FavoriteItem(owner, folderId, photoId);
            // Goes through Add, not through the ListAdd that the loader in FavoriteFolders uses.
            this.Add(item);
            return item;
        }

        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            // id must be a boxed FavoriteItemId; any other type throws on the cast.
            return FindById((FavoriteItem.FavoriteItemId)id);
        }

        public IFavoriteItem FindById(FavoriteItem.FavoriteItemId id)
        {
            foreach (IFavoriteItem item in this)
            {
                if (((FavoriteItem.FavoriteItemId)item.Id) == id)
                {
                    return item;
                }
            }
            return null;
        }

        IFavoriteItem IFavoriteItems.this[int index]
        {
            get { return base[index]; }
        }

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

        bool IFavoriteItems.RemoveById(object id)
        {
            // Returns false both when no item has the id and when the removal itself fails.
            IFavoriteItem item = ((IFavoriteItems)this).FindById(id);
            return item != null && base.Remove(item);
        }
    }
}
