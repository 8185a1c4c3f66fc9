/*
 * Keeps the favorite albums of a device backup's photo database in memory, each with its list of
 * items. FavoriteFolders.LoadWorker rebuilds the list from the database while holding the owning
 * PhotoManager's read lock. It keeps folders created locally, skips database albums whose uid
 * matches a locally modified folder, and ties every loaded folder and item to the Real album of
 * the same category. FavoriteFolder gets its attribute flags from its subclass and takes new
 * integer ids from PhotoManager, whose folder counter the load raises first. FavoriteItems marks
 * its folder modified when an item is added, modified or reset.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Runtime.CompilerServices;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackup.Photos;

namespace ZALRELIN.Device.iTunesBackup
{
	/// <summary>
	/// Collection of favorite folders that is filled by reloading from the photo database;
	/// SupportSyncMethods reports Reload alone.
	/// </summary>
	internal class FavoriteFolders : DataItemList<FavoriteFolder, IFavoriteFolder>, IFavoriteFolders
	{
		/// <summary>
		/// Supplies the device paths, the read lock and the folder id counter used while loading.
		/// </summary>
		private PhotoManager owner;

		/// <summary>
		/// Set to Loading when a load starts and to Loaded when it completes.
		/// </summary>
		private SyncState syncState;

		public FavoriteFolders(PhotoManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Same task as GetLoadTask, but already started when it is returned.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			AsyncTask task = GetLoadTask(callback, userState);
			task.Start();
			return task;
		}

		/// <summary>
		/// Returns an unstarted task that runs LoadWorker, passing true in the position where
		/// Load(bool) passes forceReload.
		/// </summary>
		public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
		{
			return new AsyncTask(new AsyncTaskWorkCallback(LoadWorker), true, callback, userState);
		}

		/// <summary>
		/// Returns an unstarted task; PhotoManager.OnLoad runs it through ExecuteTask once the real
		/// folders are loaded.
		/// </summary>
		public AsyncTask Load(bool forceReload)
		{
			return new AsyncTask(new AsyncTaskWorkCallback(LoadWorker), forceReload);
		}

		/// <summary>
		/// MethodImplOptions.Synchronized locks on this instance, so two loads of the same
		/// collection never overlap; the database read also takes the owner's monitor.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private bool LoadWorker(AsyncTask task, object userState)
		{
			syncState = SyncState.Loading;

			Loger.WriteLine("Favorite Begin Load",  LogLevel.Middle);
			task.StepCount = 3;
			// 将新建的相册，备份
			List<FavoriteFolder> newAlbums = new List<FavoriteFolder>();
			// Uids of folders marked ChangeModified; database albums with these uids are skipped
			// below. Dictionary.Add throws if two such folders share a uid.
			Dictionary<Guid, FavoriteFolder> oldAlbums = new Dictionary<Guid, FavoriteFolder>();
			// Walks from the end, so newAlbums holds locally added folders in reverse: folders X
			// then Y are collected as Y, X and re-added in that order.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				FavoriteFolder album = (FavoriteFolder)this[i];
				if ((album.Attributes & MediaAttributes.ChangeAdded) == MediaAttributes.ChangeAdded)
				{
					newAlbums.Add(album);
				}
				// 保存Virtual相册的UID供恢复
				if ((album.Attributes & MediaAttributes.ChangeModified) == MediaAttributes.ChangeModified)
				{					
					oldAlbums.Add(album.UID, album);
				}
			}
			// The list is cleared here, so the two snapshots above are the only references kept to
			// folders with local changes.
			this.ListClear();

			task.IncStep();
			// Takes the owner's monitor; the finally block releases it even when the database read
			// throws, and the exception then propagates with syncState still at Loading.
			owner.BeginRead();
			try
			{
				using (PhotoDB photodb = new PhotoDB(owner.Device.Version, this.owner.Device.BackupDiretoryInfo.PhotoDBFullPath))
				{
					IList<PhotoFolder.FolderRecord> albums = photodb.GetAlbums();
					// Maps each category to the uid of the first Real album of that category;
					// later ones are ignored. Example: Real albums Camera/A, Library/B, Camera/C
					// give {Camera: A, Library: B}.
					Dictionary<MediaFolderCategory, Guid> keys = new Dictionary<MediaFolderCategory, Guid>();
					foreach (PhotoFolder.FolderRecord r in albums)
					{
						if (r.albumType == AlbumType.Real && !keys.ContainsKey(r.category))
						{
							keys.Add(r.category, r.uid);
						}
					}
					{
						IList<FavoriteFolder.FolderRecord> fas = photodb.GetFavoriteAlbums();
						foreach (FavoriteFolder.FolderRecord r in fas)
						{
							// Only Virtual albums become favorite folders.
							if (r.albumType == AlbumType.Virtual
								&& !oldAlbums.ContainsKey(r.uid))
							{
								// Raises the shared counter so ids from CreateNewFolderId stay
								// above every loaded album id.
								owner.UpdateMaxFolderId(r.id);
								
								Guid folderId;
								// With no Real album of this category, TryGetValue leaves folderId
								// as Guid.Empty, and the folder gets that as its default folder.
								keys.TryGetValue(r.category, out folderId);

								FavoriteFolder album = new FavoriteFolder(owner, folderId, r);
								this.ListAdd(album);
								
								var items = photodb.GetPhotos(album);
								foreach (FavoriteItem.ItemRecord fs in items)
								{
									// Items whose category has no Real album are dropped; folderId
									// is overwritten for each item.
									if (keys.TryGetValue(fs.category, out folderId))
									{
										FavoriteItem item = new FavoriteItem(album, folderId, fs);
										album.Items.ListAdd(item);
										item.AcceptChanges();
									}
								}
								album.AcceptChanges();
							}
						}

						// Folders created locally since the last load are appended after the
						// database folders.
						foreach (FavoriteFolder r in newAlbums)
						{
							ListAdd(r);
							r.AcceptChanges();
						}
					}
				}
				
				// The version is raised only after the database block completed without an
				// exception.
				this.IncVersion();
				this.syncState = SyncState.Loaded;
				return true;
			}
			finally
			{
				owner.EndRead();
			}			
		}
		
		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return Save(callback, null, userState);
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			return null;
		}

		#region IFavoriteFolders 成员

		/// <summary>
		/// defaultFolderId must be a boxed Guid; the overload unboxes it, so null or any other type
		/// throws.
		/// </summary>
		public IFavoriteFolder Add(object defaultFolderId, string name)
		{
			return Add(defaultFolderId, FavoriteSubClass.Regular, name);
		}

		public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
		{
			// The new folder gets the next id from the owner's counter, a fresh uid and the
			// ChangeAdded flag, which makes the next load keep it.
			FavoriteFolder folder = new FavoriteFolder(owner, (Guid)defaultFolderId, subClass, name);
			this.Add(folder);
			return folder;
		}

		/// <summary>
		/// The id is unboxed to Guid, so a null or non-Guid id throws.
		/// </summary>
		IFavoriteFolder IFavoriteFolders.Find(object id)
		{
			return Find((Guid)id);
		}

		/// <summary>
		/// Linear scan that returns the first folder with this uid, or null.
		/// </summary>
		public IFavoriteFolder Find(Guid id)
		{
			foreach (FavoriteFolder f in this)
			{
				if (f.UID == id)
				{
					return f;
				}
			}
			return null;
		}

		#endregion

		#region IMobileSync 成员

		public MobileSyncMethods SupportSyncMethods
		{
			get { return Backup.MobileSyncMethods.Reload; }
		}

		#endregion

		#region IMobileReadSync 成员

		public SyncState SyncState
		{
			get { return syncState; }
		}

		#endregion

		#region IMobileWriteSync 成员

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.UserModified | MobileSyncSupports.Force;
			}
		}

		#endregion

		bool IFavoriteFolders.Contains(IFavoriteFolder value)
		{
			return base.Contains(value);
		}		
		
		void IFavoriteFolders.Clear()
		{
			base.Clear();
		}

		bool IFavoriteFolders.Remove(IFavoriteFolder value)
		{
			return base.Remove(value);
		}

		void IFavoriteFolders.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IFavoriteFolder IFavoriteFolders.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}
	}

	/// <summary>
	/// Favorite album whose data lives in a FolderRecord; its integer id comes from the database or
	/// from PhotoManager.CreateNewFolderId.
	/// </summary>
	internal class FavoriteFolder : DataItem<FavoriteFolder.FolderRecord>, IFavoriteFolder
	{
		private PhotoManager owner;

		private FavoriteItems items;

		/// <summary>
		/// Attribute flags; ChangeAdded marks a folder created locally, which
		/// FavoriteFolders.LoadWorker keeps across reloads.
		/// </summary>
		private MediaAttributes attrs;

		public FavoriteFolder(PhotoManager owner, Guid defaultFolderId, FolderRecord albumInfo)
			: base(albumInfo)
		{
			this.owner = owner;
			this.items = new FavoriteItems(this);
			// The default folder id passed in replaces whatever the record held.
			this.Record.defaultfolderid = defaultFolderId;
			
			MediaAttributes oldAttrs = this.attrs;
			// Regular, SlideShow, Payload and Sync folders get ReadOnly, System, Hidden, Pinned
			// and TypicalFolder; Favorite, All and any other subclass get TypicalFolder alone,
			// assigned rather than combined.
			switch (albumInfo.subClass)
			{
				case FavoriteSubClass.Regular:
				case FavoriteSubClass.SlideShow:
				case FavoriteSubClass.Payload:
				case FavoriteSubClass.Sync:
					this.attrs |= MediaAttributes.ReadOnly | MediaAttributes.System | MediaAttributes.Hidden | MediaAttributes.Pinned | MediaAttributes.TypicalFolder;
					break;
				case FavoriteSubClass.Favorite:
				case FavoriteSubClass.All:
				default:
					this.attrs = MediaAttributes.TypicalFolder;
					break;
			}

			if ((oldAttrs & MediaAttributes.ChangeAdded) == MediaAttributes.ChangeAdded)
			{
				this.attrs |= MediaAttributes.ChangeAdded;
			}
		}

		/// <summary>
		/// Builds a folder that is not yet in the database: next id from the owner, a fresh uid,
		/// and ChangeAdded among its flags.
		/// </summary>
		public FavoriteFolder(PhotoManager owner, Guid defaultFolderId, FavoriteSubClass subClass, string name)
		{
			this.owner = owner;
			Record.id = owner.CreateNewFolderId();
			attrs |= MediaAttributes.ChangeAdded | MediaAttributes.Pinned | MediaAttributes.ReadOnly | MediaAttributes.System | MediaAttributes.Hidden | MediaAttributes.TypicalFolder;
			Record.defaultfolderid = defaultFolderId;
			Record.uid = Guid.NewGuid();
			Record.title = name;
			Record.subClass = subClass;
			this.items = new FavoriteItems(this);
		}

		private void ResetNewAdded()
		{
			attrs &= ~MediaAttributes.ChangeAdded;
		}

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			return null;
		}

		/// <summary>
		/// Looks the key photo up by uid across all real folders of the owner; if none matches,
		/// returns a DummyAsyncTask built with false instead of null.
		/// </summary>
		public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
		{
			Photo p = owner.Find(this.KeyPhotoId);
			if (p != null)
			{
				return p.GetThumbnail(storage, resolution, completed, userState);
			}
			return new DummyAsyncTask(false, completed, userState);
		}

		/// <summary>
		/// Object identity is the uid, not the integer id.
		/// </summary>
		object IObjectIdKeyDataItem.Id
		{
			get { return Record.uid; }
		}

		public int IntId
		{
			get
			{
				return this.Record.id;
			}
		}

		public Guid UID
		{
			get
			{
				return this.Record.uid;
			}
		}

		object IFavoriteFolder.DefaultFolderId
		{
			get
			{
				return Record.defaultfolderid;
			}
		}

		public Guid DefaultFolderId
		{
			get
			{
				return Record.defaultfolderid;
			}
		}

		object IFavoriteFolder.CoverMediaId
		{
			get
			{
				return this.KeyPhotoId;
			}
			set
			{
				this.KeyPhotoId = (Guid)value;
			}
		}

		public Guid KeyPhotoId
		{
			get
			{
				return Record.keyPhotoId;
			}
			set
			{
				Record.keyPhotoId = value;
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
				this.Record.title = value;
			}
		}
		
		/// <summary>
		/// A favorite folder is not tied to one category, so this returns Any.
		/// </summary>
		public MediaFolderCategory Category
		{
			get
			{
				return MediaFolderCategory.Any;
			}
		}

		public FavoriteSubClass SubClass
		{
			get
			{
				return Record.subClass;
			}
		}

		IFavoriteItems IFavoriteFolder.Items
		{
			get
			{
				return this.items;
			}
		}

		public FavoriteItems Items
		{
			get
			{
				return this.items;
			}
		}

		public MediaAttributes Attributes
		{
			get
			{
				return attrs;
			}
		}

		public PhotoManager Owner
		{
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// Row of the favorites table; in LoadWorker, albumType decides whether the row is loaded
		/// and category picks the Real album it points to.
		/// </summary>
		public class FolderRecord : DataRecord
		{
			public int id;
			public Guid uid;
			public Guid defaultfolderid;
			public string title;
			public FavoriteSubClass subClass;
			public Guid keyPhotoId;
			public AlbumType albumType;
			public MediaFolderCategory category;

			public FolderRecord()
			{
			}
		}
	}
	
	/// <summary>
	/// Items of one favorite folder; changes to them mark that folder modified.
	/// </summary>
	internal class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
	{
		FavoriteFolder owner;

		internal FavoriteItems(FavoriteFolder owner)
		{
			this.owner = owner;
		}
		/// <summary>
		/// Only Modified, Reset and Added propagate; any other action returns after the base
		/// handler. The folder is marked modified only from the Normal state, and a folder in any
		/// other state keeps that state.
		/// </summary>
		protected override void OnItemChanged(DataItemChangeEventArgs e)
		{
			base.OnItemChanged(e);

			switch (e.Action)
			{
				case DataItemAction.Modified:
				case DataItemAction.Reset:
				case DataItemAction.Added:
					break;
				default:
					return;
			}

			if (owner.ItemState == DataItemState.Normal)
			{
				owner.SetModified();
			}
		}

		#region IFavoriteItems Members

		IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
		{
			return Add((Guid)folderId, (Guid)photoId);
		}

		/// <summary>
		/// Creates an item with a new Guid id, order 0 and the new-added flag set.
		/// </summary>
		public FavoriteItem Add(Guid folderId, Guid photoId)
		{
			FavoriteItem item = new FavoriteItem(owner, folderId, photoId, true);
			Add(item);
			return item;
		}

		IFavoriteItem IFavoriteItems.FindById(object id)
		{
			return this.FindById((Guid)id);
		}

		/// <summary>
		/// Returns the first item with this id, or null.
		/// </summary>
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
			return this.RemoveById((Guid)id);
		}

		/// <summary>
		/// Scans from the end, so with duplicate ids the last match is removed; returns false when
		/// nothing matches.
		/// </summary>
		public bool RemoveById(Guid id)
		{
			for (int i = this.Count - 1; i >= 0; i--)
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
		/// Hides the base indexer so callers get a FavoriteItem without casting.
		/// </summary>
		public new FavoriteItem this[int index]
		{
			get
			{
				return (FavoriteItem)base[index];
			}
			set
			{
				base[index] = value;
			}
		}
		#endregion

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
			get
			{
				return base[index];
			}
		}
	}

	/// <summary>
	/// Link from a favorite folder to one media item, held in an ItemRecord.
	/// </summary>
	internal class FavoriteItem : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem
	{
		FavoriteFolder parent;

		private IMediaFolder folder;
		private IMedia media;

		private bool isNewAdded;

		/// <summary>
		/// Built from a database row; the folder id resolved by LoadWorker replaces the one in the
		/// row.
		/// </summary>
		public FavoriteItem(FavoriteFolder parent, Guid folderId, ItemRecord record)
			: base(record)
		{ 
			this.parent = parent;
			this.Record.folderid = folderId;
		}

		/// <summary>
		/// Builds a new link with a fresh Guid id and the given folder, media and order.
		/// </summary>
		public FavoriteItem(FavoriteFolder parent, Guid folderId, Guid photoId, int order, bool isNewAdded)
		{
			this.parent = parent;
			this.isNewAdded = isNewAdded;
			this.Record.id = Guid.NewGuid();
			this.Record.folderid = folderId;
			this.Record.mediaId = photoId;
			this.Record.order = order;
		}

		public FavoriteItem(FavoriteFolder parent, Guid forderId, Guid photoId, bool isNewAdded)
			: this(parent, forderId, photoId, 0, isNewAdded)
		{
		}

		private void ResetNewAdded()
		{
			this.isNewAdded = false;
		}

		#region IFavoriteItem 成员

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			return null;
		}

		public Guid Id
		{
			get
			{
				return Record.id;
			}
		}

		public Guid MediaId
		{
			get
			{
				return Record.mediaId;
			}
		}

		object IObjectIdKeyDataItem.Id
		{
			get { return Record.id; }
		}

		object IFavoriteItem.FolderId
		{
			get
			{
				return Record.folderid;
			}
		}

		public Guid FolderId
		{
			get
			{
				return Record.folderid;
			}
		}

		object IFavoriteItem.MediaId
		{
			get
			{
				return Record.mediaId;
			}
		}

		public int Order
		{
			get
			{
				return Record.order;
			}
			set
			{
				Record.order = value;
			}
		}

		public IMedia Media
		{
			get
			{
				return media;
			}
			set
			{
				media = value;
			}
		}

		public IMediaFolder Folder
		{
			get
			{
				return folder;
			}
			set
			{
				folder = value;
			}
		}

		#endregion

		public class ItemRecord : DataRecord
		{
			public Guid id;
			public Guid mediaId;
			public Guid folderid;
			public int order;
			/// <summary>
			/// Category read from the database; LoadWorker uses it to pick the Real album that
			/// becomes folderid.
			/// </summary>
			public MediaFolderCategory category;
		}
	}
}
