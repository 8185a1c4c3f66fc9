/*
 * Bookmark item read from a backup's bookmark database and owned by a BookmarkManager. A new
 * bookmark gets a random id, while one built from a record takes that record's id.
 */
using System;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class Bookmark : BaseBookmark<BaseBookmarkRecord>, IBookmark, IMobileAssignable, IDataItem, IIntIdKeyDataItem, IMobileItemSync
	{
		private BookmarkManager owner;

		/// <summary>
		/// Seeding Random from a new Guid's hash gives each instance its own generator instead of a
		/// clock-based seed. Next returns a non-negative int.
		/// </summary>
		public Bookmark(BookmarkManager owner) : 
            base()
		{
			this.owner = owner;
			this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
		}
		
        internal Bookmark(BookmarkManager owner, BaseBookmarkRecord record)
            : this(owner)
        {
            this.Record = record;
        }
		
		public bool IsLocal { get; set; }
		
		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Copies only Id and Title, and only when the source is an IBookmark; any other source is
		/// ignored.
		/// </summary>
		public void Assign(object src)
		{
			IBookmark bookmark = src as IBookmark;
			
			if (bookmark != null)
			{
				base.Id = bookmark.Id;
                base.Title = bookmark.Title;
			}
		}
	}
}
