/*
 * Holds a device backup's photo folders and favorite folders, hands out integer ids above the
 * highest ones loaded, and guards database reads with a monitor on syncRoot. OnLoad first
 * snapshots photos that have local changes and clears the folder list. It then rebuilds the Real
 * folders and their photos from the photo database, puts the snapshot photos back, and runs the
 * favorites load as a step of the same task. Both loads pair BeginRead with EndRead around their
 * database access. A missing database file or a caught exception ends in the Error state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackup.Photos;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class PhotoManager : ReadSync, IPhotoManager, IFavoriteManager, IMediaCapacitability
	{
		private iTunesBackupDevice device;
		private PhotoFolderList folderList;
		private FavoriteFolders favorites;

		/// <summary>
		/// Highest ids seen so far; the Create methods return one above these and store that value.
		/// </summary>
		private int maxfolderId;
		private int maxphotoId;

		private string libraryUUID;

		private object syncRoot = new object();

		internal PhotoManager(iTunesBackupDevice device)
		{
			this.device = device;
			folderList = new PhotoFolderList(this);
			favorites = new FavoriteFolders(this);
		}

		~PhotoManager()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
		}
		
		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return null;
		}

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		/// <summary>
		/// On success, the lists' changes are accepted and the library folder is recreated before
		/// the state returns to Loaded; any other result sets Error.
		/// </summary>
		private void OnClearAll(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Succeeded)
			{
				folderList.AcceptChanges();
				favorites.AcceptChanges();
				folderList.InitDefaultFolders();
				this.syncState = SyncState.Loaded;
			}
			else
			{
				this.syncState = SyncState.Error;
			}
		}
	
		/// <summary>
		/// Keeps only the maximum, so ids can arrive in any order. Example: 3, 7, 5 leave 7, and
		/// CreateNewFolderId then returns 8, then 9.
		/// </summary>
		public void UpdateMaxFolderId(int id)
		{
			if (id > maxfolderId)
			{
				maxfolderId = id;
			}
		}

		public int CreateNewFolderId()
		{
			return ++maxfolderId;
		}

		public void UpdateMaxPhotoId(int id)
		{	
			if (id > maxphotoId)
			{
				maxphotoId = id;
			}
		}

		/// <summary>
		/// Same scheme for photos; the counter is fed by every record OnLoad reads, including
		/// records whose file is missing.
		/// </summary>
		public int CreateNewPhotoId()
		{
			return ++maxphotoId;
		}

		public string LibraryUUID
		{
			get
			{
				return libraryUUID;
			}
			set
			{
				libraryUUID = value;
			}
		}

		/// <remarks>不需要进行锁定</remarks>
		internal Photo Find(int id)
		{
			foreach (PhotoFolder f in folderList)
			{
				foreach (Photo p in f.Items)
				{
					if (p.IntId == id)
					{
						return p;
					}
				}
			}
			return null;
		}

		internal Photo Find(Guid UID)
		{
			foreach (PhotoFolder f in folderList)
			{
				foreach (Photo p in f.Items)
				{
					if(p.UID == UID)
					{
						return p;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Monitor is reentrant, so one thread may nest calls, but each BeginRead needs one EndRead
		/// on the same thread; Monitor.Exit on a thread that does not hold the lock throws
		/// SynchronizationLockException.
		/// </summary>
		public void BeginRead()
		{
			Monitor.Enter(syncRoot);
		}

		public void EndRead()
		{
			Monitor.Exit(syncRoot);
		}
		
		internal iTunesBackupDevice Device
		{
			get
			{
				return device;
			}
		}

		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}

		public PhotoFolderList Folders
		{
			get
			{
				return folderList;
			}
		}

		IPhotoFolderList IPhotoManager.Folders
		{
			get
			{
				return folderList;
			}
		}

		IFavoriteFolders IFavoriteManager.FavoriteFolders
		{
			get
			{
				return favorites;
			}
		}

		public FavoriteFolders Favorites
		{
			get
			{
				return favorites;
			}
		}

		/// <summary>
		/// Sums photo counts over all folders at the time of the call.
		/// </summary>
		public int PhotoCount
		{
			get
			{
				int count = 0;
				foreach (PhotoFolder folder in folderList)
				{
					count += folder.Items.Count;
				}
				return count;
			}
		}

		public int LibraryPhotoCount
		{
			get
			{
				int count = 0;

				// Reading LibraryFolder adds an empty library folder to the list when there is
				// none.
				PhotoFolder f = folderList.LibraryFolder;
				if (f != null)
				{
					count = f.Items.Count;
				}

				return count;
			}
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get { return Backup.MobileSyncMethods.Load | Backup.MobileSyncMethods.Reload | Backup.MobileSyncMethods.Save; }
		}

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			task.StepCount = 4;

			// Without the database file, control goes straight to the error path below.
			if (File.Exists(device.BackupDiretoryInfo.PhotoDBFullPath))
			{
				task.IncStep();

				Loger.WriteLine(device.DeviceInfo.DisplayName +
					" PhotoManage Begin Load", LogLevel.Middle);

				// 将Virtual相册的uid保存起来供恢复
				var virtualAlbums = new Dictionary<Guid, Dictionary<Guid, Photo>>();
				// Snapshot, keyed by folder uid, of photos marked ChangeAdded or ChangeModified;
				// folders with no such photos are left out. Dictionary.Add throws if two photos in
				// one folder share a uid.
				foreach (PhotoFolder folder in folderList)
				{
					Dictionary<Guid, Photo> f = new Dictionary<Guid, Photo>();
					for (int i = folder.Items.Count - 1; i >= 0; i--)
					{
						Photo p = (Photo)folder.Items[i];
						if ((p.Attributes & MediaAttributes.ChangeAdded) == MediaAttributes.ChangeAdded
							|| (p.Attributes & MediaAttributes.ChangeModified) == MediaAttributes.ChangeModified)
						{
							f.Add(p.UID, p);
						}
					}
					if (f.Count > 0)
					{
						virtualAlbums.Add(folder.UID, f);
					}
				}

				// Cleared after the snapshot, so photos with local changes survive only through
				// it.
				folderList.ListClear();

				task.IncStep();
				this.BeginRead();
				try
				{
					using (PhotoDB photoDB = new PhotoDB(device.Version,
						device.BackupDiretoryInfo.PhotoDBFullPath))
					{
						IList<PhotoFolder.FolderRecord> albums = photoDB.GetAlbums();
						Dictionary<Guid, PhotoFolder> newAlbums = new Dictionary<Guid, PhotoFolder>();
						foreach (PhotoFolder.FolderRecord r in albums)
						{
							if (r.albumType == AlbumType.Real)
							{
								UpdateMaxFolderId(r.id);

								Dictionary<Guid, Photo> vps;
								if(virtualAlbums.TryGetValue(r.uid, out vps))
								{
								}

								PhotoFolder photoFolder = new PhotoFolder(this, r);
								folderList.ListAdd(photoFolder);
								newAlbums.Add(photoFolder.Id, photoFolder);
								var photos = photoDB.GetPhotos(photoFolder);
								foreach (Photo.PhotoRecord pr in photos)
								{
									// The id counter rises even for records that are skipped below
									// because their file is missing.
									UpdateMaxPhotoId(pr.id);
									string path = Device.BackupDiretoryInfo.GetPhotoPath(pr.path);
									// Records whose file is absent from the backup are skipped.
									if (!File.Exists(path))
									{
										continue;
									}
									Photo p = null;

									// A database photo is replaced only when the snapshot holds a
									// ChangeModified photo with the same uid; otherwise it is
									// built from the record.
									if (vps == null || !vps.TryGetValue(pr.uid, out p) || (p.Attributes & MediaAttributes.ChangeModified) != MediaAttributes.ChangeModified)
									{
										UpdateMaxPhotoId(pr.id);
										Photo pm;
										// Photo records become Photo and CameraRollPhoto records
										// become CamPhoto; other media types are dropped.
										if (pr.mediaType == MediaType.Photo)
										{
											pm = new Photo(photoFolder, pr);
										}
										else if (pr.mediaType == MediaType.CameraRollPhoto)
										{
											pm = new CamPhoto(photoFolder, pr);
										}
										else
										{
											pm = null;
										}

										if (pm != null)
										{
											pm.Path = path;
											photoFolder.Items.ListAdd(pm);
											pm.AcceptChanges();
										}
									}
								}
								photoFolder.Items.AcceptChanges();
								photoFolder.AcceptChanges();
							}
						}

						// Snapshot photos go back into the rebuilt folder with the same uid;
						// snapshots of folders no longer in the database are dropped.
						foreach (KeyValuePair<Guid, Dictionary<Guid, Photo>> kvp in virtualAlbums)
						{
							PhotoFolder album;
							if(newAlbums.TryGetValue(kvp.Key, out album))
							{
								foreach (KeyValuePair<Guid, Photo> photos in kvp.Value)
								{
									album.Items.ListAdd(photos.Value);
								}
							}
						}
					}

					task.IncStep();
					// Favorites are loaded only after the real folders exist, as a step of this
					// task.
					task.ExecuteTask(this.favorites.Load(false));

					task.IncStep();
					this.syncState = SyncState.Loaded;

					((DataItemListInternal)folderList).IncVersion();
					return true;
				}
				catch (Exception E)
				{
					// The exception is logged and not rethrown; after the finally block, control
					// reaches the error path below, so OnLoad returns false with state Error.
					Loger.WriteLine(" PhotoManage Load", E);
				}
				finally
				{
					// The lock is released before logging; the verbose count walks every folder.
					EndRead();


					if (Loger.Contain(LogLevel.Verbose))
					{
						Loger.WriteLine(string.Format("{0} PhotoManage Load Count({1})",
							device.DeviceInfo.DisplayName, this.PhotoCount), LogLevel.Verbose);
					}
					Loger.WriteLine(device.DeviceInfo.DisplayName + " PhotoManage End Load", LogLevel.Middle);
				}
			}
			Loger.WriteLine(device.DeviceInfo.DisplayName + " PhotoManage Load Error", LogLevel.Middle);
			this.syncState = SyncState.Error;
			((DataItemListInternal)folderList).IncVersion();
			return false;
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			return null;
		}

		/// <summary>
		/// Lowercase extensions without leading dots; the getter returns this shared array itself.
		/// </summary>
		private static string[] supportFileExtensions = new string[] { "jpg", "jpeg", "gif", "png", "bmp", "wbmp", 
			"tif", "tiff", "mov", "mp4", "m4v", "3gp" };
		public string[] SupportFileExtensions
		{
			get
			{
				return supportFileExtensions;
			}
		}

		public IEncodeParams EncodeParams
		{
			get { return null; }
		}

		public MediaCapacitability Capacitabilities
		{
			get { return MediaCapacitability.Add | MediaCapacitability.Altet | MediaCapacitability.Preview; }
		}
	}
}
