/*
 * Keeps a device's bookmarks as a read-write sync list stored in one property-list file. OnLoad
 * clears the list, reads the file through the owner device's FileManager and wraps each record as
 * a Bookmark; OnSave gathers the items' records into a BookmarkContent and writes it back. Items
 * are marked unchanged after a load, and the whole list after a successful save, so only later
 * edits count as changes.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;
using System;

namespace ZALRELIN.Device.Backup
{
	class BookmarkList : ReadWriteSyncItemList<Bookmark, IBookmark>,IBookmarkList
	{
		private const string BookmarkListName = "Bookmark.list";
        private ZALRELIN.Device.Backup.BookmarkManager owner;
        /// <summary>
        /// Add() raises this counter, and loading from file raises it to the highest loaded id,
        /// so new ids do not repeat ids that were loaded.
        /// </summary>
        private int maxId = 0;

        public BookmarkList(BookmarkManager manager)
            : base()
		{
			owner = manager;
		}

        protected override bool OnSave(AsyncTask task, object userState)
		{
            ZALRELIN.Device.Backup.Serialization.BookmarkContent content =
                new ZALRELIN.Device.Backup.Serialization.BookmarkContent();

            content.Bookmarks = GetRecords<BookmarkRecord>();

            bool ret = owner.device.FileManager.SavePList(
                BookmarkListName, content);

            // Changes are accepted only when the file write reports success, so a failed save
            // leaves edits pending.
            if (ret) 
            {
                AcceptChanges();
            }
            return ret;
		}

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ListClear();

            ZALRELIN.Device.Backup.Serialization.BookmarkContent content =
                owner.device.FileManager.LoadPList<ZALRELIN.Device.Backup.Serialization.BookmarkContent>(
                BookmarkListName);

            if (content != null)
            {
                foreach (BookmarkRecord record in content.Bookmarks)
                {
                    Bookmark bookmark = new Bookmark(owner, record);
                    ListAdd(bookmark);
                    // Example: loaded ids 2, 9, 4 leave maxId at 9, so the next Add() gives 10.
                    // ListClear does not reset maxId, so a reload never lowers it.
                    if (bookmark.Id > maxId)
                    {
                        maxId = bookmark.Id;
                    }
                    bookmark.AcceptChanges();
                }
            }

            return true;
        }

		/// <summary>
		/// Unlike Add(), this overload takes no id from maxId; the new record keeps whatever Id a
		/// fresh BookmarkRecord holds.
		/// </summary>
		public IBookmark Add(string title, string url, int parentid, BookmarkType type)
		{
			BookmarkRecord record = new BookmarkRecord();

			record.Title = title;
			record.ParentId = parentid;
			record.Url = url;
			record.Type = type;

			Bookmark bookmark = new Bookmark(owner, record);

			Add(bookmark);

			return bookmark;
		}

		public IBookmark Add()
		{
			Bookmark item = new Bookmark(owner);

			item.Id = (++maxId);

			this.Add(item);
			return item;
		}

		/// <summary>
		/// Linear scan that returns the first match, or null when no item has that id.
		/// </summary>
		public IBookmark Find(int id)
		{
			foreach (IBookmark bookmark in this)
			{
				if (bookmark.Id == id)
				{
					return bookmark;
				}
			}
			return null;
		}

		#region IBookmarkList members

		void IBookmarkList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		void ZALRELIN.Device.IBookmarkList.Clear()
		{
			base.Clear();
		}

		IBookmark ZALRELIN.Device.IBookmarkList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}
}
