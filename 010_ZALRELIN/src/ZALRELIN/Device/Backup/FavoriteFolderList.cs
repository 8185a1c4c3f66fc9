/*
 * Keeps all favorites folders of a backup and moves them to and from "Favorites.list" through the
 * device's FileManager. OnLoad reads the FavoriteContent, builds a folder per record and an item
 * per item record, and marks each as accepted. maxId tracks the highest folder id seen so Add can
 * hand out the next one. OnSave gathers the folder records, attaches each folder's current item
 * records, writes one plist and accepts changes only when the write succeeds.
 */
namespace ZALRELIN.Device.Backup
{
    using System;
    using System.Collections.Generic;
    using ZALRELIN.Device.Backup.Serialization;

    internal class FavoriteFolderList : ReadWriteSyncItemList<FavoriteFolder, IFavoriteFolder>,
        IFavoriteFolders
    {
        private const string FavoriteListName = "Favorites.list";

        public FavoriteFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }

        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            return Add(defaultFolderId, FavoriteSubClass.UserDefined, name);
        }

        /// <summary>
        /// New folders go through Add, unlike loaded ones, which go through ListAdd.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            FavoriteFolder folder = new FavoriteFolder(owner);
            folder.DefaultFolderId = defaultFolderId;
            folder.Title = name;
            folder.SubClass = subClass;
            // Ids continue past the highest loaded one; with loaded ids 3 and 7, the next folder
            // gets 8.
            folder.Id = ++maxId;
            Add(folder);
            return folder;
        }

        public IFavoriteFolder Find(object id)
        {
            foreach (IFavoriteFolder folder in this)
            {
                // Equals on boxed values checks the type too, so a long id 8 does not match an int
                // 8 argument.
                if (folder.Id.Equals(id)) return folder;
            }
            return null;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // When LoadPList gives null, no folders are added and the load still reports success.
            FavoriteContent content = owner.Device.FileManager.LoadPList<FavoriteContent>(FavoriteListName);
            if (content != null)
            {
                foreach (FavoriteFolderRecord record in content.Folders)
                {
                    if (record.Id > maxId)
                        maxId = record.Id;
                    FavoriteFolder folder = new FavoriteFolder(owner, record);
                    // Each folder and its items are marked accepted right after being added, so
                    // loaded data starts with no pending changes.
                    ListAdd(folder);
                    folder.AcceptChanges();
                    foreach (FavoriteItemRecord fitem in record.Items)
                    {
                        FavoriteItem item = new FavoriteItem(folder, fitem);
                        folder.Items.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
            }
            return true;
        }
        
        protected override bool OnSave(AsyncTask task, object userState)
        {
            FavoriteContent content = new FavoriteContent();
            content.Folders = GetRecords<FavoriteFolderRecord>();

            // Bind items
            foreach (FavoriteFolder folder in this)
            {
                FavoriteFolderRecord record = folder.Record;
                // Item records are attached to each folder record before anything is written, so
                // the plist carries the items as they are now.
                record.Items = folder.Items.GetRecords<FavoriteItemRecord>();
            }

            bool ret = owner.Device.FileManager.SavePList(FavoriteListName, content);
            // A failed write leaves changes pending, so a later save can try again.
            if (ret)
                AcceptChanges();
            return ret;
        }


#region IFavoriteFolders

        bool IFavoriteFolders.Contains(IFavoriteFolder value)
        {
            return Contains(value);
        }

        void IFavoriteFolders.Clear()
        {
            Clear();
        }

        bool IFavoriteFolders.Remove(IFavoriteFolder value)
        {
            return Remove(value);
        }

        void IFavoriteFolders.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IFavoriteFolder IFavoriteFolders.this[int index]
        { get { return this[index]; } }
#endregion

        private PhotoManager owner;
        private long maxId;
    }
}
