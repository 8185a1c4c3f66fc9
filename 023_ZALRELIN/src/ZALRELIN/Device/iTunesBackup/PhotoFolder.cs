/*
 * Represents one Real album and its photos, with its fields held in a FolderRecord. A folder made
 * from a database row gets System or Pinned flags from its category. A folder built in code starts
 * with ChangeAdded and a full set of flags. Changes in the photo list mark the folder modified,
 * and GetThumbnail picks the key photo or falls back to the first photo.
 */
using System;
using ZALRELIN.Device.Backup;
using ZALRELIN.Common;
using System.Drawing;
using ZALRELIN.Device.iTunesBackup.Photos;

namespace ZALRELIN.Device.iTunesBackup
{
	internal partial class PhotoFolder : DataItem<PhotoFolder.FolderRecord>, IPhotoFolder
	{
		PhotoManager owner;
		PhotoList photos;
		MediaAttributes attrs;

		#region 构造

		/// <summary>
		/// Used for folders built in code, such as the library folder; the record is
		/// AlbumType.Real.
		/// </summary>
		internal PhotoFolder(PhotoManager owner, int id, Guid uid, 
			string title, MediaFolderCategory category)
		{
			this.owner = owner;
			this.photos = new PhotoList(this);

			attrs = MediaAttributes.ChangeAdded | MediaAttributes.Pinned | MediaAttributes.ReadOnly | MediaAttributes.System | MediaAttributes.Hidden | MediaAttributes.TypicalFolder;
			((DataItemListInternal)photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged); 
			Record = new FolderRecord(id, uid, title, category, AlbumType.Real);
		}

		internal PhotoFolder(PhotoManager owner, FolderRecord albumInfo) : base(albumInfo)
		{
			this.owner = owner;
			this.photos = new PhotoList(this);
			((DataItemListInternal)photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);

			attrs = MediaAttributes.None;

			// Camera folders get System, Library folders get Pinned and System, and other
			// categories get no flags.
			switch (albumInfo.category)
			{
				case MediaFolderCategory.Camera:
					attrs |= MediaAttributes.System;
					break;
				case MediaFolderCategory.Library:
					attrs |= MediaAttributes.Pinned | MediaAttributes.System;
					break;
			}
		}

		#endregion
		
		/// <summary>
		/// Subscribed by both constructors; only Modified, Reset and Added change the folder, and
		/// only from the Normal state.
		/// </summary>
		void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
		{
			switch (e.Action)
			{
				case DataItemAction.Modified:
				case DataItemAction.Reset:
				case DataItemAction.Added:
					break;
				default:
					return;
			}
			if (this.ItemState == DataItemState.Normal)
			{
				this.SetModified();
			}
		}

		internal void Assign(int id)
		{
			this.Record.id = id;
		}

		#region IPhotoAlbum 成员

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			return null;
		}

		/// <summary>
		/// Uses the key photo if found; otherwise, except in the Library folder, the first photo.
		/// Example: a Camera folder with three photos and no matching key photo shows photos[0]; an
		/// empty folder or the Library folder returns a DummyAsyncTask built with false.
		/// </summary>
		public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
		{
			IPhoto p = this.Items.Find(this.KeyPhotoId);
			if (p == null && this.Category != MediaFolderCategory.Library && this.Items.Count > 0)
			{
				p = photos[0];
			}
			if (p != null)
			{
				return p.GetThumbnail(storage, resolution, completed, userState);
			}
			return new DummyAsyncTask(false, completed, userState);
		}

		#endregion
		internal void ResetNewAdded()
		{
			attrs &= ~MediaAttributes.ChangeAdded;
		}
		public PhotoManager Owner
		{
			get
			{
				return owner;
			}
		}

		public MediaFolderCategory Category
		{
			get
			{
				return Record.category;
			}
		}

		public MediaAttributes Attributes
		{
			get
			{
				return attrs;
			}
		}
		
		public AlbumType AlbumType
		{
			get
			{
				return Record.albumType;
			}
		}

		public PhotoList Items
		{
			get
			{
				return photos;
			}
		}

		IPhotoList IPhotoFolder.Items
		{
			get { return this.photos; }
		}

		object IObjectIdKeyDataItem.Id
		{
			get { return this.Record.uid; }
		}

		public int IntId
		{
			get
			{
				return this.Record.id;
			}
		}

		public Guid Id
		{
			get { return this.UID; }
		}

		public Guid UID
		{
			get
			{
				return this.Record.uid;
			}
		}

		public string Title
		{
			get
			{
				return this.Record.title;
			}
			set
			{
				if (this.Title != value)
				{
					this.Record.title = value;
				}
			}
		}

		/// <summary>
		/// The title doubles as the path that PhotoFolderList.Find matches.
		/// </summary>
		public string Path
		{
			get
			{
				return this.Title;
			}
		}

		public Guid KeyPhotoId
		{
			get
			{
				return Record.keyPhotoId;
			}
		}
	}
}
