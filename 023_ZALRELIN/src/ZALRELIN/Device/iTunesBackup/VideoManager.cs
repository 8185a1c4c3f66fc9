/*
 * Builds a read-only video view of an iTunes backup. OnLoad opens the iTunes library file named by
 * the backup directory info and parses it with iTunesLibrary. It puts every track whose file
 * exists, whose extension is in the supported list and whose MediaKind is not 1 into one folder
 * titled "ItunesMovie". VideoManager owns a VideoFolderList, each VideoFolder owns a VideoList,
 * and each Video wraps a VideoRecord copied from a library Track. Load results are reported
 * through syncState rather than by throwing, and the shown write paths throw or return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syromex.iTunes;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackup
{
	class VideoManager : ReadSync, IVideoManager
	{
		private iTunesBackupDevice device;

		private VideoFolderList folderList;


		/// <summary>
		/// Starts with an empty folder list; content appears only after OnLoad runs.
		/// </summary>
		public VideoManager(iTunesBackupDevice device)
		{
			this.device = device;

			// Create folders.
			this.folderList = new VideoFolderList(this);
		}
		#region IVideoManager 成员

		public virtual IVideoFolderList Folders
		{
			get { return folderList; }
		}

		/// <summary>
		/// Sums Items.Count over all folders. After a load with a single folder, this equals the
		/// number of tracks accepted by OnLoad.
		/// </summary>
		public virtual int VideoCount
		{
			get
			{
				int ret = 0;
				foreach (VideoFolder folder in folderList)
				{
					ret += folder.Items.Count;
				}
				return ret;
			}
		}

		#endregion

		public iTunesBackupDevice Device
		{
			get { return device; }
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

		#region IMobileResManager 成员

		public MobileSyncMethods SupportSyncMethods
		{
			get { return (MobileSyncMethods.PartSync | MobileSyncMethods.FullSync); }
		}

		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}

		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IMediaCapacitability 成员
		/// <summary>
		/// Lower-case and without a dot, to match the normalization in OnLoad: "Clip.M4V" becomes
		/// "m4v", which is found here.
		/// </summary>
		internal static string[] supportFileExtensions = new string[] { "mp4", "3gp", "m4v", "mov", "m4p" };
		public string[] SupportFileExtensions
		{
			get { return supportFileExtensions; }
		}

		public IEncodeParams EncodeParams
		{
			get
			{
				// Rebuilt on every read from the device's current screen size.
				return EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.Apple);
			}
		}
		public MediaCapacitability Capacitabilities
		{
			get { return (MediaCapacitability.VideoFile | MediaCapacitability.VideoThumbnail | MediaCapacitability.MP4); }
		}
		#endregion

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			// Clears first so that a repeated load does not stack folders from earlier loads.
			folderList.Clear();

			string path = device.BackupDiretoryInfo.ITunesMusicLibraryITLPath;
			// A missing library file is not an error: the list stays empty, syncState is left
			// unchanged and the load still counts as done.
			if (!File.Exists(path))
			{
				return true;
			}
			Stream stream = null;
			try
			{
				// FileShare.None makes the open fail if another process holds the file; the
				// resulting IOException lands in the catch and marks the state Corrupted.
				stream = File.Open(path, FileMode.Open, System.IO.FileAccess.Read, FileShare.None);
				stream.Position = 0;
				iTunesLibrary library = iTunesLibrary.FromStream(stream, String.Empty);
                // Closed as soon as parsing ends; nulling the variable keeps the finally block
                // from disposing it a second time.
                stream.Dispose(); stream = null;
				// VideoFolderList.Add ignores the path argument and assigns the next id. Because
				// Clear does not reset maxId, the folder gets id 1 on the first load and 2 on the
				// second.
				VideoFolder folder = (VideoFolder)this.folderList.Add(device.BackupDiretoryInfo.FilePath, MediaFolderCategory.Video);
                folder.Title = "ItunesMovie";
				List<string> videoExtensioins = new List<string>(supportFileExtensions);
				// A library without tracks still ends as Synced, with one empty folder.
				if (library.Tracks != null && library.Tracks.Count > 0)
				{
					foreach (Track media in library.Tracks)
					{
						// Tracks whose file is not present on this machine are skipped, so
						// VideoCount counts only reachable files.
						if (!File.Exists(media.Path))
						{
							continue;
						}
						string extension = System.IO.Path.GetExtension(media.Path).Replace(".", String.Empty).ToLower();
						// A track with MediaKind 1 is left out even when its extension is a video
						// one.
						if (videoExtensioins.Contains(extension) && media.MediaKind != 1)
						{
							Video video = new Video(folder, media);
							folder.Items.Add(video);
						}
					}
				}
				this.syncState = SyncState.Synced;
			}
			catch
			{
				// Any failure, including a parse error, sets Corrupted but still returns true.
				// Videos added before the failure remain in the folder.
				this.syncState = SyncState.Corrupted;
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose(); stream = null;
				}
			}
			return true;
		}
	}

	class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
	{
		private VideoManager owner;

		/// <summary>
		/// Shared id counter for folders; it only grows and is never reset.
		/// </summary>
		private long maxId;

		public VideoFolderList(VideoManager owner)
		{
			this.owner = owner;
		}

		public IVideoFolder Add(string path, MediaFolderCategory category)
		{
			VideoFolder folder = new VideoFolder(owner, ++maxId, category);
			Add(folder);
			return folder;
		}

		/// <summary>
		/// Returns the first folder whose Path equals the given one, ignoring case under the
		/// current culture, or null if none matches.
		/// </summary>
		public IVideoFolder Find(string path)
		{
			foreach (IVideoFolder folder in this)
			{
				if (String.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
				{
					return folder;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first folder with the given category, or null.
		/// </summary>
		public VideoFolder Find(MediaFolderCategory id)
		{
			foreach (VideoFolder folder in this)
			{
				if(folder.Category == id)
				{
					return folder;
				}
			}
			return null;
		}
		public IVideoFolder CameraFolder
		{
			get { return null; }
		}


		#region IVideoFolderList 成员


		/// <summary>
		/// The explicit IVideoFolderList members forward straight to the base list.
		/// </summary>
		void IVideoFolderList.Clear()
		{
			base.Clear();
		}

		bool IVideoFolderList.Remove(IVideoFolder value)
		{
			return base.Remove(value);
		}

		void IVideoFolderList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IVideoFolder IVideoFolderList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}

	class VideoFolder : DataItem<VideoFolder.VideoFolderRecord>, IVideoFolder
	{
		internal class VideoFolderRecord : DataRecord
		{
			public long Id { get; set; }
		}
		private VideoManager owner;

		private VideoList list;

		/// <summary>
		/// Used by the folder list when creating a folder. The second constructor instead adopts an
		/// existing record as is, with no category set.
		/// </summary>
		public VideoFolder(VideoManager owner, long id, MediaFolderCategory category)
		{
			this.owner = owner;
			this.list = new VideoList(this);
			this.Record.Id = id;
			this.Category = category;
		}

		public VideoFolder(VideoManager owner, VideoFolderRecord record)
		{
			this.owner = owner;
			this.list = new VideoList(this);
			this.Record = record;
		}

		/// <summary>
		/// Cascades to the video list so the folder's items are committed together with the folder.
		/// </summary>
		public override void AcceptChanges()
		{
			base.AcceptChanges();
			this.list.AcceptChanges();
		}
		public VideoManager Owner
		{
			get { return owner; }
		}

		#region IVideoFolder 成员



		IVideoList IVideoFolder.Items
		{
			get { return list; }
		}

		public VideoList Items
		{
			get { return list; }
		}

		#endregion

		#region IMediaFolder 成员
		/// <summary>
		/// Returns the record's long id boxed as object.
		/// </summary>
		public object Id
		{
			get { return Record.Id; }
		}
		public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		public MediaFolderCategory Category { get; set; }

		/// <summary>
		/// Always null, whatever path was passed when the folder was added.
		/// </summary>
		public string Path
		{
			get { return null; }
		}

		public MediaAttributes Attributes
		{
			get { throw new NotImplementedException(); }
		}
		#endregion


		#region IMobileItemSync 成员

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}
		#endregion

		public string Title { get; set; }
	}

	class VideoList : DataItemList<Video, IVideo>, IVideoList
	{
		private VideoFolder folder;

		public VideoList(VideoFolder folder)
		{
			this.folder = folder;
		}


		#region IVideoList 成员

		/// <summary>
		/// Adding by file name throws; videos enter a folder only through OnLoad.
		/// </summary>
		public IVideo Add(string destFileName)
		{
			throw new NotImplementedException();
		}

		public IVideo Add(string destFileName, MediaCategoryType category)
		{
			throw new NotImplementedException();
		}

		void IVideoList.Clear()
		{
			base.Clear();
		}

		bool IVideoList.Remove(IVideo value)
		{
			return base.Remove(value);
		}

		void IVideoList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IVideo IVideoList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}

	class Video : DataItem<Video.VideoRecord>, IVideo
	{
		internal class VideoRecord : DataRecord
		{
			public long id;
			public string title;
			public string filename;
			public string extension;
			public string path;
			public double duration;
			public System.Drawing.Size Resolution = new System.Drawing.Size();
			public string mimeType = String.Empty;
			public long fileSize;
			public DateTime addedTime;
			public DateTime modifiedTime;
			public StoreMedium storeMedium = StoreMedium.Internal;
			public MediaType type = MediaType.Video;
			public MediaCategoryType category = MediaCategoryType.VideoMovie;
			public string album;
			public string artist;
			public string genre;
			public int year;
			/// <summary>
			/// Keeps the source Track alongside the copied fields.
			/// </summary>
			Track media;
			public VideoRecord()
			{
			}
			/// <summary>
			/// Copies the track's fields once; later changes to the Track are not reflected.
			/// Duration stores TotalTime divided by 1000.
			/// </summary>
			public VideoRecord(Track media)
			{
				this.id = media.Id;
				this.title = media.Name;
				this.path = media.Path;
				this.filename = System.IO.Path.GetFileName(path);
				// Stored without the dot: "Clip.mov" gives "mov". The title constructor keeps the
				// dot, giving ".mov".
				this.extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
				this.duration = media.TotalTime / 1000;
				this.fileSize = media.Size;
				this.addedTime = media.DateAdded;
				this.modifiedTime = media.DateModified;
				this.album = media.Album;
				this.artist = media.Artist;
				this.genre = media.Genre;
				this.year = media.Year;
				this.media = media;
			}
		}
		private VideoFolder folder;

		private MediaAttributes attrs;
		MusicList parent;

		public Video(VideoFolder folder, Track track)
		{
			this.folder = folder;
			Record = new VideoRecord(track);
		}

		/// <summary>
		/// Builds a video from a file name with no folder. Manager is then null, and Get cannot
		/// reach a file manager.
		/// </summary>
		public Video(string title, MediaCategoryType category)
		{
			this.Record = new VideoRecord();
			this.Record.title = System.IO.Path.GetFileNameWithoutExtension(title);
			this.Record.filename = System.IO.Path.GetFileName(title);
			this.Record.extension = System.IO.Path.GetExtension(title);
			this.Record.category = category;
			// Only this constructor sets the Book attribute; videos built from a Track keep the
			// default attributes.
			attrs |= MediaAttributes.Book;
		}

		/// <summary>
		/// Overwrites the id copied from the track.
		/// </summary>
		public void Assign(long id)
		{
			this.Record.id = id;
		}

		#region IMobileItemSync 成员

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}
		#endregion

		#region IVideo 成员

		/// <summary>
		/// Returns no task, so the caller gets null instead of a completion callback.
		/// </summary>
		public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			//video files cannot be exported this way.
			return null;
		}

		public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IMedia 成员

		/// <summary>
		/// Fetches the file through the owning device's file manager, so it needs a folder and a
		/// non-null Path.
		/// </summary>
		public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			return Manager.Device.FileManager.GetFile(Path, storage, completed, userState);
		}
		/// <summary>
		/// The access and options arguments are ignored; the file at Path is always opened
		/// read-only.
		/// </summary>
		public Stream Open(FileStreamAccess access, FileOptions options)
		{
            return System.IO.File.Open(this.Path, FileMode.Open, System.IO.FileAccess.Read);
		}

		public VideoManager Manager
		{
			get { return folder == null ? (VideoManager)null : (VideoManager)folder.Owner; }
		}
		#endregion

		#region IPlayableFile 成员

		public System.Drawing.Size Resolution
		{
			get { throw new NotImplementedException(); }
		}

		public double Duration
		{
			get { return Record.duration; }
		}

		public string MimeType
		{
			get { return Record.mimeType; }
		}

		#endregion

		#region IFileMedia 成员



		public string Artist
		{
			get { return Record.artist; }
			set { Record.artist = value; }
		}

		public string Album
		{
			get { return Record.album; }
			set { Record.album = value; }
		}

		public string Genre
		{
			get { return Record.genre; }
			set { Record.genre = value; }
		}

		public int Year
		{
			get { return Record.year; }
			set { Record.year = value; }
		}

		public string Title
		{
			get { return Record.title; }
			set { Record.title = value; }
		}

		public string FileName
		{
			get { return this.Record.filename; }
		}

		public string Path
		{
			get { return this.Record.path; }
			set { this.Record.path = value; }
		}

		public string Extension
		{
			get { return this.Record.extension; }
		}

		public long Size
		{
			get { return this.Record.fileSize; }
		}

		public DateTime AddedTime
		{
			get { return this.Record.addedTime; }
		}

		public DateTime ModifiedTime
		{
			get { return this.Record.modifiedTime; }
		}

		public StoreMedium StoreMedium
		{
			get { return this.Record.storeMedium; }
		}

		public MediaType MediaType
		{
			get { return this.Record.type; }
		}



		public MediaAttributes Attributes
		{
			get { return attrs; }
		}

		#endregion

		public MediaCategoryType Category
		{
			get { return this.Record.category; }
		}

		public long Id
		{
			get { return this.Record.id; }
		}

		/// <summary>
		/// The explicit interface Id returns the same record id as the public Id, boxed as object.
		/// </summary>
		object ZALRELIN.Device.Base.IObjectIdKeyDataItem.Id
		{
			get { return this.Record.id; }
		}

		/// <summary>
		/// Reads through parent, which is set only by the internal Parent setter and stays null
		/// otherwise.
		/// </summary>
		public MusicManager MusicManager
		{
			get { return this.parent.MusicManager; }
		}

		public MusicList Parent
		{
			get
			{
				return this.parent;
			}
			internal set
			{
				this.parent = value;
			}
		}
	}
}
