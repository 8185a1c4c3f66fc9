/*
 * Holds the entries of one favorites folder. Add creates an item with a fresh id and the given
 * folder and media ids; FindById and RemoveById look items up by comparing boxed ids with Equals.
 * The folder given to the constructor becomes the owner of every item created here.
 */
namespace ZALRELIN.Device.Backup
{
    using System;
    using System.Collections.Generic;

    internal class FavoriteItemList : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        public FavoriteItemList(FavoriteFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// Both ids must be boxed longs, since the item setters unbox them as long.
        /// </summary>
        public IFavoriteItem Add(object folderId, object photoId)
        {
            FavoriteItem item = new FavoriteItem(folder);
            // maxId is raised past the ids of items already in the list, including those added
            // through ListAdd, so ids given here do not match those of items loaded from the file.
            foreach (IFavoriteItem existing in this)
            {
                if (existing.Id is long && (long)existing.Id > maxId) maxId = (long)existing.Id;
            }
            // With existing ids 2 and 5 and maxId 0, the scan raises maxId to 5 and the new item
            // gets 6.
            item.Id = ++maxId;
            item.FolderId = folderId;
            item.MediaId = photoId;
            Add(item);
            return item;
        }

        public IFavoriteItem FindById(object id)
        {
            foreach (IFavoriteItem item in this)
            {
                // Equals on boxed values checks the type, so an int 6 does not find a long id 6.
                if (item.Id.Equals(id)) return item;
            }
            return null;
        }

        public bool RemoveById(object id)
        {
            // The scan runs from the end and stops at the first match, so when ids repeat only the
            // last such item is removed.
            for (int i = Count - 1; i >= 0; i--)
            {
                IFavoriteItem item = this[i];
                if (item.Id.Equals(id))
                {
                    RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

#region IFavoriteItems

        bool IFavoriteItems.Contains(IFavoriteItem value)
        {
            return Contains(value);
        }

        void IFavoriteItems.Clear()
        {
            Clear();
        }

        bool IFavoriteItems.Remove(IFavoriteItem value)
        {
            return Remove(value);
        }

        void IFavoriteItems.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IFavoriteItem IFavoriteItems.this[int index]
        { get { return this[index]; } }


#endregion

        private FavoriteFolder folder;
        private long maxId;
    }
}
