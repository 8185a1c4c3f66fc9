/*
 * Keeps the entries of one favorite folder and ties their changes back to it: any add, remove or
 * modify reported by the base list marks the owning folder modified once that folder is committed.
 * New entries are flagged as newly added and get order 0. Lookup and removal by id scan the list
 * for the entry's own Guid.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;

    internal class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        private FavoriteFolder owner;

        internal FavoriteItems(FavoriteFolder owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The base handler runs first. The folder is then marked modified only while its state is
        /// Committed, so a folder in any other state keeps that state.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Modify:
                    if (owner.ItemState == DataItemState.Committed)
                    {
                        owner.SetModified();
                    }
                    break;
            }
        }

        #region Implements IFavoriteItems

        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            return Add((Guid)folderId, (Guid)photoId);
        }

        /// <summary>
        /// Through the interface, both ids must be Guids. Duplicates are not checked, so adding the
        /// same photo twice yields two entries with different ids.
        /// </summary>
        public FavoriteItem Add(Guid folderId, Guid photoId)
        {
            FavoriteItem f = new FavoriteItem(owner, folderId, photoId, true);
            this.Add(f);
            return f;
        }

        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            return FindById((Guid)id);
        }

        public IFavoriteItem FindById(Guid id)
        {
            foreach (FavoriteItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }

            return null;
        }

        bool IFavoriteItems.RemoveById(object id)
        {
            return RemoveById((Guid)id);
        }

        /// <summary>
        /// Scans from the end and removes only the last entry with that id, returning true. If none
        /// matches, it returns false and leaves the list unchanged. Walking backward keeps the
        /// indexes below i valid after RemoveAt.
        /// </summary>
        public bool RemoveById(Guid id)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                FavoriteItem item = this[i];

                if (item.Id == id)
                {
                    this.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides the base indexer so callers get FavoriteItem directly; RemoveById reads through
        /// it.
        /// </summary>
        public new FavoriteItem this[int index]
        {
            get { return (FavoriteItem)base[index]; }
            set { base[index] = value; }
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

        IFavoriteItem IFavoriteItems.this[int index]
        {
            get { return (IFavoriteItem)base[index]; }
        }

        #endregion
    }
}
