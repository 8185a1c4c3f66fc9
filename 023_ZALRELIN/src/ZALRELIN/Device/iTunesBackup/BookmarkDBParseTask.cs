/*
 * Background task that reads a bookmark database file and adds its records to the owner's bookmark
 * list. The database helper is opened with the device's OS version code and disposed when loading
 * ends.
 */
using System.Collections.Generic;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class BookmarkDBParseTask : AsyncTask
	{
		private BookmarkManager owner;
		
		private string dbPath;
		
		public BookmarkDBParseTask(BookmarkManager owner, string dbPath)
		{
			this.owner = owner;
			
			this.dbPath = dbPath;
		}

		protected override bool OnWork(object workUserState)
		{
			return LoadNotesDBInfo();
		}
		
		private bool LoadNotesDBInfo()
		{
			using (IBookmarkDB dbHelper = new BookmarkDB(owner.Device.DeviceInfo.OSVersionCode, dbPath))
			{
				return LoadBookmarks(dbHelper);
				
			}
		}
		
		/// <summary>
		/// Records whose id is already in the list are skipped. New ones are wrapped, added with
		/// ListAdd and marked unchanged with AcceptChanges. A null or empty result still returns
		/// true.
		/// </summary>
		private bool LoadBookmarks(IBookmarkDB dbHelper)
		{
			IList<BaseBookmarkRecord> infos = dbHelper.GetItems();
			
			if (infos != null && infos.Count > 0)
			{
				foreach (BaseBookmarkRecord info in infos)
				{
					IBookmark item = owner.Bookmarks.Find(info.id);
					if (item != null)
					{
					}
					else
					{
						Bookmark bookmark = new Bookmark(owner, info);
						owner.Bookmarks.ListAdd(bookmark);
						bookmark.AcceptChanges();
					}
				}
			}
			
			return true;
		}
	}
}
