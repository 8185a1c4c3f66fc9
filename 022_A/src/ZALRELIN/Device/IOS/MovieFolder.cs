/*
 * Models a video playlist on an iOS device and the videos in it; each wraps a record and sends its
 * changes to the device's media database through asynchronous tasks. A MovieFolder owns a
 * MovieList, and an Added, Removed or state change in that list marks a Normal folder as modified.
 * Saving picks its work from ItemState: GetSaveTask groups the folder's own task with the tasks of
 * its changed movies, and Save queues the result on the manager's write connection. Both classes
 * reach the database through Parent.MovieManager, so Parent must be set before any save, upload or
 * thumbnail call; the list classes set it on Added or Commit.
 */
using System;
using System.Drawing;
using MediaTagLib;
using ZALRELIN.Device;

namespace ZALRELIN.Device.IOS
{
	/// <summary>
	/// Video media folder.
	/// </summary>
	internal class MovieFolder : DataItem<MovieFolder.FolderRecord>, IVideoFolder, IObjectIdKeyDataItem, IMobileItemSync
	{
		/// <summary>
		/// Record of the video folder.
		/// </summary>
		public class FolderRecord : DataRecord
		{
			/// <summary>
			/// Database playlist id; 0 marks a folder that the save task treats as never stored on
			/// the device.
			/// </summary>
			public long id;
			public string title;

			public FolderRecord()
			{
			}

			/// <summary>
			/// Copies only id and title. Unlike Assign, it leaves category and attributes alone.
			/// </summary>
			public void FromNode(IPlayListInfo node)
			{
				id = node.Id;
				title = node.Title;
			}
		}

		/// <summary>
		/// Set by MovieFolderList.OnItemChanged when the folder is added or committed. MovieManager
		/// dereferences it, so it throws until then.
		/// </summary>
		MovieFolderList parent;

		MovieList movieList;
		MediaFolderCategory category;
		MediaAttributes attrs;

		/// <summary>
		/// Create a new folder.
		/// </summary>
		public MovieFolder(long id, string title, MediaFolderCategory category, MediaAttributes attrs)
		{
			Record.id = id;
			Record.title = title;
			this.category = category;
			this.attrs = attrs;

			// The list keeps this folder as its owner, and new movies get it as their Parent
			// through MovieList.OnItemChanged.
			movieList = new MovieList(this);
			movieList.ItemChanged += photos_ItemChanged;
		}

		public MovieFolder(IPlayListInfo playlistInfo)
		{
			// The list is created before Assign and subscribed after it, matching the order in the
			// other constructor.
			movieList = new MovieList(this);
			Assign(playlistInfo);
			movieList.ItemChanged += photos_ItemChanged;
		}

		void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
		{
			DataItemAction action = e.Action;
			// Only membership and item-state changes count. Every other action from the list is
			// ignored.
			if (action != DataItemAction.Removed && action != DataItemAction.Added && action != DataItemAction.ItemStateChange)
				return;
			// SetModified is called only while the folder is Normal, so a folder that is already
			// New, Modified or Removed is left in that state by this handler.
			if (ItemState == DataItemState.Normal)
				SetModified();
		}

		internal void Assign(IPlayListInfo playlistInfo)
		{
			Record.id = playlistInfo.Id;
			Record.title = playlistInfo.Title;
			category = MediaFolderCategory.User;
			attrs = MediaAttributes.CanErase | MediaAttributes.CanRename |
				MediaAttributes.CanRead |
				MediaAttributes.CanWrite | MediaAttributes.Removable;
		}

		#region IHandheldItem Members

		public void SetNewAdded(bool newAdded)
		{
			// Sets or clears only the NewAdded bit and keeps every other attribute flag.
			if (newAdded)
			{
				attrs |= MediaAttributes.NewAdded;
			}
			else
			{
				attrs &= ~MediaAttributes.NewAdded;
			}
		}

		#endregion
		#region IMobileItemSync Members
		/// <summary>
		/// Runs one database operation for the folder itself. Database syncing is suspended while
		/// it executes and resumed after it.
		/// </summary>
		class SaveAsyncTask : AsyncExecuteTask
		{
			MovieFolder folder;
			SyncItemCompletedHandler callback;
			SyncItemAction action;
			
			public SaveAsyncTask(MovieFolder movieFolder, SyncItemCompletedHandler callback, object userState)
			   : base(movieFolder, userState, null)
			{
				if (movieFolder == null)
					throw new ArgumentNullException("movieFolder");
				folder = movieFolder;
				this.callback = callback;
			}
			
			protected override void OnExecuting(EventArgs e)
			{
				base.OnExecuting(e);
				// Suspends database syncing before the operation. OnExecuted calls PerformSync to
				// resume it.
				folder.MovieManager.MediaDB.SuspendSync();
			}

			protected override void OnExecuted(EventArgs e)
			{
				base.OnExecuted(e);
				folder.MovieManager.MediaDB.PerformSync();
			}

			protected override void OnExecute()
			{
				IMediaDB mediaDB = folder.MovieManager.MediaDB;
				// States other than New, Removed and Modified fall through with no database call.
				switch (folder.ItemState)
				{
					case DataItemState.New:
						{
							IPlayListInfo playlistInfo;
							// The playlist returned by the database is assigned back to the
							// folder, replacing its id and title.
							mediaDB.AddPlaylist(folder.Id, folder.Title, out playlistInfo, this);
							folder.Assign(playlistInfo);
							action = SyncItemAction.Add;
							break;
						}

					case DataItemState.Removed:
						// Id 0 means the playlist was never added, so the task completes without a
						// database call.
						if (folder.Id == 0L)
						{
							FireComplete();
						}
						else if ((folder.attrs & MediaAttributes.CanErase) == MediaAttributes.CanErase)
						{
							mediaDB.DeletePlaylist(folder.Id, this);
						}
						else
						{
							syncResult = SyncResult.Failed;
							errorText = "Folder Can not Be Remove";
							FireComplete();
						}
						action = SyncItemAction.Remove;
						break;

					case DataItemState.Modified:
						// The rename is sent only when CanRename is set and the title differs from
						// OriginalRecord. For example, "Trips" changed to "Travel" with CanRename
						// set calls EditPlaylist.
						if ((folder.attrs & MediaAttributes.CanRename) == MediaAttributes.CanRename && !string.Equals(folder.OriginalRecord.title, folder.Title))
						{
							mediaDB.EditPlaylist(folder.Id, folder.Title, this);
						}
						else
						{
							// An unchanged title counts as success without a database call. A
							// changed title without CanRename is reported as failed.
							if (string.Equals(folder.OriginalRecord.title, folder.Title))
							{
								syncResult = SyncResult.Successful;
							}
							else
							{
								syncResult = SyncResult.Failed;
								errorText = "Folder Can not Be Rename";
							}
							FireComplete();
						}
						break;
				}
			}
			
			protected override void OnComplete(EventArgs e)
			{
				// Changes are accepted only after a successful sync, so a failed task leaves the
				// folder in its pending state.
				if (syncResult == SyncResult.Successful)
				{
					folder.AcceptChanges();
				}
				
				if (callback != null)
				{
					callback(folder, new SyncItemCompletedEventArgs(AsyncState, folder, syncResult, 0, errorText, action));
				}
				base.OnComplete(e);
			}
		}

		/// <inheritdoc/>
		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			// Returns null for a folder in any state other than New, Removed or Modified.
			AsyncTask saveTask = GetSaveTask(callback, userState);
			
			// Commit on the write connection is delayed rather than started here.
			MovieManager.WriteConn.AddTaskDelayCommit(saveTask);
			return saveTask;
		}

		internal AsyncTask GetSaveTask(SyncItemCompletedHandler itemCompleted, object userState)
		{
			// Groups the folder's task with the tasks of its changed movies under one userState.
			MultiAsyncTask multiTask = new MultiAsyncTask(null, userState);

			DataItemState state = ItemState;
			switch (state)
			{
				case DataItemState.New:
					// For a new folder, its own task is added ahead of the movie tasks.
					multiTask.Add(new SaveAsyncTask(this, itemCompleted, userState));
					foreach (Movie movie in Items.GetChanges())
					{
						multiTask.Add(movie.GetSaveTask(itemCompleted, userState));
					}
					break;
				case DataItemState.Removed:
				case DataItemState.Modified:
					// For a removed or modified folder, the movie tasks are added first and the
					// folder's own task last.
					foreach (Movie movie in Items.GetChanges())
					{
						multiTask.Add(movie.GetSaveTask(itemCompleted, userState));
					}
					multiTask.Add(new SaveAsyncTask(this, itemCompleted, userState));
					break;
				default:
					return null;
			}
			return multiTask;
		}
		#endregion

		#region IHandheldObjectIdDataItem Members

		object IObjectIdKeyDataItem.Id
		{
			get { return Record.id; }
		}

		#endregion

		#region IHandheldFile Members

		/// <inheritdoc/>
		public long Id
		{
			get { return Record.id; }
		}

		/// <inheritdoc/>
		public string Title
		{
			get
			{
				return Record.title;
			}
			set
			{
				if (value != Record.title)
				{
					Record.title = value;
				}
			}
		}

		/// <inheritdoc/>
		public string Path
		{
			// The folder's path is its id in decimal, for example "42". MovieFolderList.Find
			// therefore matches the text "42".
			get { return Id.ToString(); }
		}

		/// <inheritdoc/>
		public MediaFolderCategory Category
		{
			get { return category; }
		}

		/// <inheritdoc/>
		public bool IsNewAdded
		{
			// True only when the NewAdded bit is set, whatever other flags are present.
			get { return (attrs & MediaAttributes.NewAdded) == MediaAttributes.NewAdded; }
		}
		#endregion

		#region IStorageContainer Members

		/// <summary>
		/// Get the video folder attributes.
		/// </summary>
		public MediaAttributes Attributes
		{
			get { return attrs; }
		}
		#endregion

		#region IPlaylist Members

		/// <summary>
		/// Get the movie list.
		/// </summary>
		public MovieList Items
		{
			get { return movieList; }
		}

		IVideoList IVideoFolder.Items
		{
			get { return movieList; }
		}
		#endregion

		/// <summary>
		/// Returns the media manager.
		/// </summary>
		public IOSMovieManager MovieManager
		{
			// Throws NullReferenceException while parent is unset.
			get { return parent.MovieManager; }
		}

		#region IChildHandheldObject Members

		/// <summary>
		/// Get or set the parent media folder.
		/// </summary>
		public MovieFolderList Parent
		{
			get { return parent; }
			internal set { parent = value; }
		}

		#endregion
	}

    /// <summary>
    /// iPod video.
    /// </summary>
    internal class Movie : DataItem<Movie.MovieRecord>, IVideo
    {
        #region Nested types

        /// <summary>
        /// Video record class.
        /// </summary>
        public class MovieRecord : DataRecord
        {
            public long id;
            public string name;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public double duration;
            public Size resolution;
            public StoreMedium storeMedia;
            /// <summary>
            /// Every record starts as a Movie of the Video category. The MovieRecord(Media)
            /// constructor replaces the category from the database value.
            /// </summary>
            public MediaType type = MediaType.Movie;
            public MediaCategoryType category = MediaCategoryType.Video;

            /// <summary>
            /// Source of the property bag behind Artist, Album, Genre and Year. It is only set by
            /// the MovieRecord(Media) constructor.
            /// </summary>
            internal Media media;

            /// <summary>
            /// Initialize a instance of Video Record.
            /// </summary>
            public MovieRecord()
            {
            }

            /// <summary>
            /// Initialize a instance of Video Record by media.
            /// </summary>
            public MovieRecord(Media media)
            {
                this.id = media.Id;
                this.name = media.Name;
                this.path = media.Path;
                this.filename = System.IO.Path.GetFileName(path);
                // The extension is stored without its dot; for example "/v/clip.m4v" gives "m4v".
                this.extension = System.IO.Path.GetExtension(path).TrimStart(new char[] {'.'});
                this.filesize = media.FileSize;
                // The cast to double comes before the division, so 90500 becomes 90.5 seconds
                // rather than 90.
                this.duration = (double)media.Duration / 1000;
                this.resolution = media.Resolution;
                this.storeMedia = StoreMedium.Device;
                this.addedTime = media.AddedTime;
                this.media = media;
                // Translates the database category into the app's MediaCategoryType.
                this.category = IOSMediaManager.DBCategoryToCategory(media.Category);
            }

            /// <summary>
            /// Convert to media node.
            /// </summary>
            public Media ToNode(DataItemState state)
            {
                // Builds a fresh Media. Name, property bag and category are not copied, and the
                // state argument is not read.
                Media media = new Media();

                media.Id = this.id;

                media.Path = this.path;
                media.FileSize = this.filesize;

                // Truncates to whole seconds before scaling, so 90.5 seconds becomes 90000.
                media.Duration = ((long)duration) * 1000;
                media.Resolution = resolution;
                media.AddedTime = addedTime;
                return media;
            }
        }
        #endregion

        private MovieFolder parent;

        /// <summary>
        /// The upload task created by Put. GetSaveTask reuses it while the Pending flag is set.
        /// </summary>
        private SaveAsyncTask uploadTask;
        /// <summary>
        /// Defaults to a fully editable, removable item without NewAdded or Pending.
        /// </summary>
        MediaAttributes attrs = MediaAttributes.CanErase | MediaAttributes.CanRead | MediaAttributes.CanRename | MediaAttributes.CanWrite | MediaAttributes.Removable;

        public Movie(Media node)
        {
            Record = new MovieRecord(node);
        }

        public Movie(long id, string name, MediaCategoryType category, DateTime createTime)
        {
            Record.id = id;
            // Here name is a path: "/v/clip.m4v" gives the title "clip" and the filename
            // "clip.m4v". The extension keeps its dot, ".m4v".
            Record.name = System.IO.Path.GetFileNameWithoutExtension(name);
            Record.filename = System.IO.Path.GetFileName(name);
            Record.extension = System.IO.Path.GetExtension(name);
            Record.path = name;
            Record.addedTime = createTime;
            Record.category = category;
            // Movies built this way are marked NewAdded until Assign, ResetNewAdded or the
            // completion of a save task clears it.
            attrs |= MediaAttributes.NewAdded;
        }

        /// <summary>
        /// Assign a node to current media item.
        /// </summary>
        internal void Assign(Media mediaInfo)
        {
            // Replaces the whole record, so every field, including the property bag, comes from
            // mediaInfo.
            this.Record = new MovieRecord(mediaInfo);
            attrs &= ~MediaAttributes.NewAdded;
        }

        #region IHandheldItem Members

        /// <summary>
        /// Wouldn't throw any exception.
        /// </summary>
        public void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewAdded;
        }

        #endregion

        #region IMobileItemSync Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask saveTask = GetSaveTask(completed, userState);
            MovieManager.WriteConn.AddTaskDelayCommit(saveTask);
            return saveTask;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler callback, object userState)
        {
            // While an upload is pending, the same upload task is returned with the new callback,
            // so no second task is built.
            if ((attrs & MediaAttributes.Pending) == MediaAttributes.Pending)
            {
                uploadTask.ItemComplete = callback;
                return uploadTask;
            }

            SaveAsyncTask multiTask = new SaveAsyncTask(this, callback, userState);
            return multiTask;
        }


        void multiTask_Executed(object sender, EventArgs e)
        {
            this.MovieManager.MediaDB.PerformSync();
        }

        void multiTask_Executing(object sender, EventArgs e)
        {
            this.MovieManager.MediaDB.SuspendSync();
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            // A second Put during a pending upload returns null and queues nothing.
            if ((attrs & MediaAttributes.Pending) == MediaAttributes.Pending)
                return null;

            // Pending stays set until SaveAsyncTask.OnComplete clears it together with NewAdded.
            attrs |= MediaAttributes.Pending;
            uploadTask = new SaveAsyncTask(this, source, completed, userState);
            MovieManager.WriteConn.AddTaskDelayCommit(uploadTask);
            return uploadTask;
        }
        #endregion

        #region IHandheldFile Members

        /// <inheritdoc/>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // The task is added to the read connection and then started.
            ThumbnailGetAsyncTask thumbnailTask = new ThumbnailGetAsyncTask(this, storage, completed, userState);
            MovieManager.ReadConn.Add(thumbnailTask);
            thumbnailTask.Start();
            return thumbnailTask;
        }

        /// <inheritdoc/>
        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // Copies the file found at Path on the device's file system into storage.
            return IOSFileManager.GetFile(MovieManager.Device.BaseDevice.FileSystem, this.Path, storage, completed, userState);
        }

        /// <inheritdoc/>
        public System.IO.Stream Open(FileStreamAccess access, System.IO.FileOptions options)
        {
            return this.MovieManager.Device.FileManager.Open(Path, access, options);
        }

        /// <inheritdoc/>
        public void Erase()
        {
            // Relies on the base class Delete. It only marks the item, and the change reaches the
            // device only through a save task.
            this.Delete();
        }
        #endregion

        protected string GetValue(MediaPropertyKind key)
        {
            string value;
            // Returns an empty string when there is no media object or the key is absent, so
            // movies built with the id/name constructor read "" here.
            if (Record.media != null && Record.media.Properties.TryGetValue(key, out value))
            {
                return value;
            }
            return string.Empty;
        }

        protected void SetValue(MediaPropertyKind key, string value)
        {
            // Writes are dropped when there is no media object.
            if (Record.media != null)
            {
                Record.media.Properties[key] = value;
            }
        }

        #region IHandheldObjectIdDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        #endregion

        #region IHandheldFile Members

        /// <inheritdoc/>
        public long Id
        {
            get { return Record.id; }
        }

        /// <inheritdoc/>
        public string Title
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        /// <inheritdoc/>
        public string FileName
        {
            get { return Record.filename; }
        }

        /// <inheritdoc/>
        public string Extension
        {
            get { return Record.extension; }
        }

        /// <inheritdoc/>
        public string Path
        {
            get { return Record.path; }
        }

        /// <inheritdoc/>
        public long Size
        {
            get { return Record.filesize; }
        }

        /// <inheritdoc/>
        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        /// <inheritdoc/>
        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }
        #endregion

        #region IVideo Members

        /// <inheritdoc/>
        public double Duration
        {
            get { return Record.duration; }
        }

        /// <inheritdoc/>
        public Size Resolution
        {
            get { return Record.resolution; }
        }

        /// <inheritdoc/>
        public StoreMedium StoreMedium
        {
            get { return Record.storeMedia; }
        }
        #endregion

        #region IVisualMedia Members

        /// <inheritdoc/>
        public MediaType MediaType
        {
            get { return Record.type; }
        }

        /// <inheritdoc/>
        public MediaAttributes Attributes
        {
            get { return attrs; }
        }
        #endregion

        #region IPlayableMedia Members

        /// <inheritdoc/>
        public string MimeType
        {
            get { return string.Empty; }
        }
        #endregion

        #region IMusic Members

        /// <inheritdoc/>
        public string Artist
        {
            get { return GetValue(MediaPropertyKind.Artist); }
            set { SetValue(MediaPropertyKind.Artist, value); }
        }

        /// <inheritdoc/>
        public string Album
        {
            get { return GetValue(MediaPropertyKind.Album); }
            set { SetValue(MediaPropertyKind.Album, value); }
        }

        /// <inheritdoc/>
        public string Genre
        {
            get { return GetValue(MediaPropertyKind.Genre); }
            set { SetValue(MediaPropertyKind.Genre, value); }
        }

        /// <inheritdoc/>
        public int Year
        {
            // Reads 0 and ignores writes when the record has no media object.
            get { return Record.media != null ? Record.media.Year : 0; }
            set
            {
                if (Record.media != null)
                    Record.media.Year = value;
            }
        }
        #endregion

        #region IPlayableMedia Properties

        /// <inheritdoc/>
        public MediaCategoryType Category
        {
            get { return Record.category; }
        }
        #endregion

        #region IChildHandheldObject Members

        /// <summary>
        /// Get or set the parent folder.
        /// </summary>
        public MovieFolder Parent
        {
            get { return parent; }
            internal set { parent = value; }
        }
        #endregion

        /// <summary>
        /// Returns the media manager.
        /// </summary>
        public IOSMovieManager MovieManager
        {
            // Throws NullReferenceException until MovieList.OnItemChanged has set parent.
            get { return parent.MovieManager; }
        }

        #region Utility classes

        /// <summary>
        /// Asynchronous save task.
        /// </summary>
        public class SaveAsyncTask : AsyncExecuteTask
        {
            Movie movie;
            IFileProvider source;
            SyncItemCompletedHandler itemComplete;
            SyncItemAction action;
            public SaveAsyncTask(Movie movie, IFileProvider source, SyncCompletedHandler completed, object userState)
                : base(movie, userState, completed)
            {
                // This constructor is the one used by Put and carries the file source for upload;
                // the completed handler goes to the base task.
                if (movie == null || source == null)
                    throw new ArgumentNullException();
                this.movie = movie;
                this.source = source;
            }

            /// <summary>
            /// Used for plain saves: no source and no base completion handler, only the per-item
            /// callback.
            /// </summary>
            public SaveAsyncTask(Movie movie, SyncItemCompletedHandler complete, object userState)
                : base(userState)
            {
                if (movie == null)
                    throw new ArgumentNullException("Movie");
                this.movie = movie;
                this.itemComplete = complete;
            }

            protected override void OnExecute()
            {

                // Starts as success, and the branches below overwrite it on failure.
                base.SyncResult = SyncResult.Successful;

                IMediaDB db = movie.MovieManager.MediaDB;
                // Syncing is suspended around the whole switch and resumed at the end of this
                // method.
                db.SuspendSync();
                switch (movie.ItemState)
                {
                    case DataItemState.New:
                        // Uploads the file data from source under the movie's current id, title,
                        // filename and path, with its category mapped to the database value.
                        db.UploadMedia(movie.Id, movie.Title, movie.FileName, movie.Path, source, IOSMediaManager.CategoryToDBCategory(movie.Category), this);
                        break;
                    case DataItemState.Removed:
                        // Id 0 means the movie never reached the database, so nothing is deleted
                        // and the result stays successful.
                        if (movie.Id == 0)
                        {
                            //not upload before
                            //they haven't been synced
                            //don't need to delete
                        }
                        else if (!db.DeleteMedia(movie.Id, this))
                        {
                            errorText = "Delete Media Error";
                            syncResult = SyncResult.Failed;
                        }
                        action = SyncItemAction.Remove;
                        break;
                    case DataItemState.Modified:
                        // Edits are sent only for movies that already have a database id.
                        if (movie.Id != 0)
                        {
                            // Sends a node built from the record; see ToNode for which fields
                            // travel.
                            if (!db.EditMedia(movie.Record.ToNode(movie.ItemState), this))
                            {
                                errorText = "Delete Media Error";
                                syncResult = SyncResult.Failed;
                            }
                        }
                        action = SyncItemAction.Update;
                        break;

                    default:
                        // Any other state completes at once with the successful result.
                        FireComplete();
                        break;
                }
                db.PerformSync();
            }

            IMediaDB GetMediaDB()
            {
                // Goes through Parent explicitly, which is the same path the MovieManager property
                // takes.
                IMediaDB db = movie.Parent.MovieManager.MediaDB;
                return db;
            }

            protected override void OnComplete(EventArgs e)
            {
                // Both flags are cleared whatever the result, so a failed upload can be retried
                // with Put.
                movie.attrs &= ~(MediaAttributes.NewAdded | MediaAttributes.Pending);
                if (SyncResult == SyncResult.Successful)
                {
                    // On a successful upload, EndAddMedia returns the final media id. The record
                    // is then reloaded from the database, and left as it was if GetMedia returns
                    // null.
                    if (movie.ItemState == DataItemState.New)
                    {
                        IMediaDB db = GetMediaDB();
                        long mediaId;
                        db.EndAddMedia(movie.Id, IOSMediaManager.CategoryToDBCategory(movie.Category), out mediaId);
                        Media media = db.GetMedia(mediaId);
                        if (media != null)
                            movie.Assign(media);
                    }
                    // Accepted only on success, after any reload, so the new record becomes the
                    // accepted state.
                    movie.AcceptChanges();
                }
                if (itemComplete != null)
                {
                    itemComplete(this, new SyncItemCompletedEventArgs(AsyncState, movie, syncResult, 0, errorText, action));
                }
                base.OnComplete(e);
            }

            /// <summary>
            /// Lets GetSaveTask attach a new callback to an upload that is already pending.
            /// </summary>
            public SyncItemCompletedHandler ItemComplete
            {
                get
                {
                    return itemComplete;
                }
                set
                {
                    itemComplete = value;
                }
            }
        }

        class ThumbnailGetAsyncTask : AsyncExecuteTask
        {
            Movie movie;
            IFileConsumer storage;

            public ThumbnailGetAsyncTask(Movie movie, IFileConsumer storage, SyncCompletedHandler completed, object userState)
                : base(movie, userState, completed)
            {
                if (movie == null || storage == null)
                    throw new ArgumentNullException();
                this.movie = movie;
                this.storage = storage;
            }

            protected override void OnExecute()
            {
                // Reads artwork for the movie's id into storage, passing int.MaxValue for both
                // size arguments; the requested resolution is not used.
                movie.MovieManager.MediaDB.ReadArtwork(movie.Id, storage, int.MaxValue, int.MaxValue, this);
            }
        }
        #endregion
    }
}
