/*
 * Wraps a serialized BookmarkRecord so a bookmark can be read and edited through IBookmark. Every
 * property reads and writes straight through to the record held by the DeviceObject base, so that
 * record is the only store of the bookmark's state. The owning BookmarkManager is kept for the
 * item's lifetime, and Assign copies another IBookmark's fields into this record.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;
using System;

namespace ZALRELIN.Device.Backup
{
	class Bookmark : ZALRELIN.Device.Backup.DeviceObject<ZALRELIN.Device.Backup.Serialization.BookmarkRecord>,IBookmark, IMobileItemSync
	{
        private ZALRELIN.Device.Backup.BookmarkManager owner;

        public Bookmark(BookmarkManager owner, BookmarkRecord record)
		{
            this.owner = owner;
			base.Record = record;
		}
        public Bookmark(BookmarkManager owner)
		{
            this.owner = owner;
		}

        /// <summary>
        /// Runs the base copy first, then copies the seven IBookmark fields only when src
        /// implements IBookmark; any other source gets only what the base Assign copies.
        /// </summary>
        public override void Assign(object src)
        {
            base.Assign(src);

            IBookmark obj = src as IBookmark;
            if (obj != null)
            {
                this.Id = obj.Id;
                this.Title = obj.Title;
                this.ParentId = obj.ParentId;
                this.Url = obj.Url;
                this.ChildrenCount = obj.ChildrenCount;
                this.Type = obj.Type;
                this.SyncId = obj.SyncId;
            }
        }

		public int Id
		{
			get
			{
				return base.Record.Id;
			}
			set
			{
                base.Record.Id = value;
			}
		}

		public int ParentId
		{
			get
			{
				return base.Record.ParentId;
			}
			set
			{
                base.Record.ParentId = value;
			}
		}

		public string Title
		{
			get
			{
				return base.Record.Title;
			}
			set
			{
				base.Record.Title = value;
			}
		}

		public string Url
		{
			get
			{
				return base.Record.Url;
			}
			set
			{
                base.Record.Url = value;
			}
		}

		public string SyncId
		{
			get
			{
				return base.Record.SyncId;
			}
			set
			{
                base.Record.SyncId = value;
			}
		}

		public int ChildrenCount
		{
			get
			{
				return base.Record.ChildrenCount;
			}
			set
			{
                base.Record.ChildrenCount = value;
			}
		}

		public BookmarkType Type
		{
			get
			{
				return base.Record.Type;
			}
			set
			{
                base.Record.Type = value;
			}
		}

		#region IMobileItemSync nemebers

		/// <summary>
		/// Explicit IMobileItemSync entry point that forwards to the inherited Save with the same
		/// callback and user state.
		/// </summary>
		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
		{
			return this.Save(completed, userState);
		}

		#endregion
	}
}
