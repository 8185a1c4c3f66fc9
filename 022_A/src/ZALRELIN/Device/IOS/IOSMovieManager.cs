/*
 * Keeps an in-memory list of video folders for an iOS device in step with the device's media
 * database. Load runs a task on the device's read connection. That task refreshes the database and
 * builds one library folder holding every video-type media plus one folder per visible playlist,
 * then marks the state synced and bumps the version. Save and ClearAll queue tasks on the write
 * connection: Save gathers changed folders into one combined task, and ClearAll deletes every
 * video from the database, loading first when the list is not synced. The syncState field is
 * shared with the nested tasks, which set it as they run and copy the database's sync supports
 * when they finish.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using System.Data.SQLite;
using ZALRELIN.Conversion;
using WUL.Localization;

namespace ZALRELIN.Device.IOS
{
    class IOSMovieManager : MediaManageBase, IVideoManager
    {
        /// <summary>
        /// Rebuilt from scratch by each load and emptied by each clear; Folders and VideoCount read
        /// it.
        /// </summary>
        MovieFolderList folderList;
        /// <summary>
        /// Written by Load and by both nested tasks; PrepareSave and ClearAll read it to decide
        /// whether a load must run first.
        /// </summary>
        SyncState syncState;
        /// <summary>
        /// Starts as Add and Remove. It is replaced by the database's own SyncSupports whenever a
        /// load or clear task completes with a database present.
        /// </summary>
        MobileSyncSupports syncSupports = MobileSyncSupports.Add | MobileSyncSupports.Remove;
        /// <summary>
        /// Counts successful loads and is never reset, so a reader can compare two values to tell
        /// that the folder list was rebuilt in between.
        /// </summary>
        int syncVersion;

        public IOSMovieManager(PodDevice device) : base(device, MediaType.Video)
        {
            folderList = new MovieFolderList(this);
        }

        /// <summary>
        /// Base disposal runs first; the media database is disposed only on an explicit dispose,
        /// not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (MediaDB != null)
                    MediaDB.Dispose();
            }
        }

        /// <summary>
        /// Its steps progress has two steps. Checks at 10, 50 and 80 percent can end the load
        /// early; each early exit leaves the state NotSync and ends through steps.FinalComplete
        /// rather than FireComplete.
        /// </summary>
        private class LoadAsyncTask : AsyncExecuteTask
        {
            IOSMovieManager movieManager;

            public LoadAsyncTask(IOSMovieManager movieManager, SyncCompletedHandler complete, object userState)
                : base(movieManager, userState, complete)
            {
                this.movieManager = movieManager;
            }

            protected override void OnExecute()
            {
                movieManager.syncState = SyncState.Syncing;

                PodDevice device = movieManager.device;
                IMediaDB mediaDB = movieManager.MediaDB;
                StepsProgress steps = new StepsProgress(this, 2);

                try
                {
                    // Clearing before the refresh means a load that stops early leaves an empty
                    // list, not the previous folders.
                    movieManager.folderList.ListClear();

                    // A false return from Refresh ends the load with NotSync and no result set.
                    if (!mediaDB.Refresh(true, steps))
                    {
                        steps.FinalComplete();
                        movieManager.syncState = SyncState.NotSync;
                        return;
                    }

                    Media[] medias = GetAllVideo(mediaDB);
                    if (IProgressHelper.Async(steps, 10))
                    {
                        steps.FinalComplete();
                        movieManager.syncState = SyncState.NotSync;
                        return;
                    }

                    // The library folder gets id 0 and is flagged Favorite and CannotDelete; its
                    // title is a localized string with an English fallback.
                    string folderName = ML.GetText("INF_MovieLibrary", "All Videos");
                    MovieFolder allMovieFolder = new MovieFolder(0, folderName, MediaFolderCategory.Library, MediaAttributes.Favorite|MediaAttributes.CannotDelete);
                    foreach (Media media in medias)
                    {
                        // GetAllVideo already selects by category, yet only media whose own type
                        // is Video are kept here.
                        if (media.MediaType == MediaDBType.Video)
                        {
                            Movie movie = new Movie(media);
                            allMovieFolder.Items.ListAdd(movie);
                            // Each movie and folder accepts its changes right after being filled,
                            // so loaded data counts as unchanged and a later Save only sends edits
                            // made afterwards.
                            movie.AcceptChanges();
                        }
                    }

                    movieManager.folderList.ListAdd(allMovieFolder);
                    allMovieFolder.AcceptChanges();

                    if (IProgressHelper.Async(steps, 50))
                    {
                        steps.FinalComplete();
                        movieManager.syncState = SyncState.NotSync;
                        return;
                    }

                    IPlayListInfo[] playlists = mediaDB.GetPlaylists();
                    foreach (IPlayListInfo playlist in playlists)
                    {
                        // Hidden playlists get no folder. Each visible one is filled with the
                        // Movie-category media the database lists for it, fetched one id at a
                        // time.
                        if (playlist.Hidden) continue;
                        MovieFolder movieFolder = new MovieFolder(playlist);

                        long[] ids = mediaDB.GetPlaylistMedias(playlist.Id, MediaDBCategoryType.Movie);
                        foreach (long id in ids)
                        {
                            Media media = mediaDB.GetMedia(id);
                            Movie movie = new Movie(media);
                            movieFolder.Items.Add(movie);

                            movie.AcceptChanges();
                        }

                        movieManager.folderList.ListAdd(movieFolder);
                        movieFolder.AcceptChanges();
                    }

                    if (IProgressHelper.Async(steps, 80))
                    {
                        steps.FinalComplete();
                        movieManager.syncState = SyncState.NotSync;
                        return;
                    }

                    // Only this path sets success, bumps the version and marks the state synced.
                    // The list's own changes are accepted last so the folders just added are not
                    // reported as new.
                    syncResult = SyncResult.Success;
                    movieManager.syncVersion++;
                    movieManager.syncState = SyncState.Syncked;

                    movieManager.folderList.AcceptChanges();
                }
                catch
                {
                    // Any exception from the steps above marks the result Fail; completion is
                    // still fired below.
                    syncResult = SyncResult.Fail;
                }

                FireComplete();
            }

            /// <summary>
            /// Concatenates the Movie, MusicVideo, TVShow, Podcast and iTunesU categories in that
            /// order. A null or empty category is skipped, so the result is an empty array, not
            /// null, when nothing matches.
            /// </summary>
            private Media[] GetAllVideo(IMediaDB mediaDB)
            {
                List<Media> list = new List<Media>();
                Media[] medias = mediaDB.GetMedias(MediaDBCategoryType.Movie);
                if (medias != null && medias.Length > 0)
                    list.AddRange(medias);

                medias = mediaDB.GetMedias(MediaDBCategoryType.MusicVideo);
                if (medias != null && medias.Length > 0)
                    list.AddRange(medias);

                medias = mediaDB.GetMedias(MediaDBCategoryType.TVShow);
                if (medias != null && medias.Length > 0)
                    list.AddRange(medias);

                medias = mediaDB.GetMedias(MediaDBCategoryType.Podcast);
                if (medias != null && medias.Length > 0)
                    list.AddRange(medias);

                medias = mediaDB.GetMedias(MediaDBCategoryType.iTunesU);
                if (medias != null && medias.Length > 0)
                    list.AddRange(medias);

                return list.ToArray();
            }

            /// <summary>
            /// Copies the database's sync supports into the manager before handing on to the base
            /// completion.
            /// </summary>
            protected override void SyncCompleted(SyncCompletedEventArgs e)
            {
                IMediaDB mediaDB = movieManager.MediaDB;
                if (mediaDB != null)
                {
                    movieManager.syncSupports = mediaDB.SyncSupports;
                }
                base.SyncCompleted(e);
            }
        }

        /// <summary>
        /// Deletes every video-type media in the database inside a SuspendSync/PerformSync bracket;
        /// PerformSync sits in a finally block, so it runs even when a deletion throws.
        /// </summary>
        private class ClearAllSyncTask : AsyncExecuteTask
        {
            private IOSMovieManager movieManager;
            private PodDevice device;

            private Media workMedia;


            public ClearAllSyncTask(IOSMovieManager movieManager, SyncCompletedHandler callback, object userState)
                : base(movieManager, userState, callback)
            {
                if (movieManager == null)
                    throw new ArgumentNullException("movieManager");

                this.movieManager = movieManager;
                device = movieManager.device;
                if (movieManager == null)
                    throw new ArgumentException("movieManager`s Device is Null");
            }

            protected override void OnExecute()
            {
                // The folder list is emptied up front because every video is about to be removed
                // from the database.
                movieManager.folderList.ListClear();

                IMediaDB mediaDB = movieManager.MediaDB;
                workMedia = null;
                try
                {
                    mediaDB.SuspendSync();

                    var deleteList = mediaDB.GetMedias(MediaDBCategoryType.All);
                    if (deleteList != null && deleteList.Length > 0)
                    {
                        // Progress is i times 100 divided by the count of all media, not just
                        // videos. With 4 media the reports are 0, 25, 50 and 75, so the loop
                        // itself never reports 100.
                        double step = 100.0 / deleteList.Length;
                        int progress = 0;
                        for (int i = 0; i < deleteList.Length; i++)
                        {
                            // Only the first video deletion is given this task as its progress, so
                            // that deletion's reporting drives the task; later deletions use
                            // Progress.Empty.
                            if (deleteList[i].MediaType == MediaDBType.Video)
                            {

                                if (workMedia == null)
                                {
                                    workMedia = deleteList[i];
                                    mediaDB.DeleteMedia(deleteList[i].Id, this);
                                }
                                else
                                    mediaDB.DeleteMedia(deleteList[i].Id, Progress.Empty);
                            }
                            progress = (int)(i * step);

                            if (progress <= 100)
                                OnProgress(progress);
                        }
                    }
                }
                finally
                {
                    mediaDB.PerformSync();
                }

                // When no video was found, no deletion carries this task's progress, so completion
                // is raised directly here.
                if (workMedia == null)
                    this.FireCompleted();
            }

            /// <summary>
            /// On success the state is marked synced, since the emptied folder list now matches the
            /// database.
            /// </summary>
            protected override void SyncCompleted(SyncCompletedEventArgs e)
            {
                if (SyncResult == SyncResult.Success)
                    movieManager.syncState = SyncState.Syncked;

                IMediaDB mediaDB = movieManager.MediaDB;
                if (mediaDB != null)
                {
                    movieManager.syncSupports = mediaDB.SyncSupports;
                }
                base.SyncCompleted(e);
            }
        }

        /// <summary>
        /// Sets the state to Syncing at once, before the task starts. It then registers the load
        /// task with the device's read connection and starts it.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Syncing;

            LoadAsyncTask task = GetLoadTask(callback, userState);
            device.MediaReadConn.Add(task);
            task.Start();

            return task;
        }

        private LoadAsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            return new LoadAsyncTask(this, callback, userState);
        }

        /// <summary>
        /// Same as the three-argument overload with no per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = GetSaveTask(allCompleted, itemCompleted,
                userState);

            // The combined task is handed to the write connection with delayed commit rather than
            // started here.
            WriteConn.AddTaskDelayCommit(task);

            return task;
        }

        private AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted,
            object userState)
        {
            // Only folders the list reports as changed get a save task; with no changes the
            // combined task holds nothing.
            ICollection<MovieFolder> movies = folderList.GetChanges();
            MultiAsyncTask multi = new MultiAsyncTask(allCompleted, userState);

            foreach (MovieFolder movie in movies)
                multi.Add(movie.GetSaveTask(itemCompleted, userState));

            return multi;
        }

        /// <summary>
        /// When already synced, the clear runs alone. Otherwise a load and then a clear are queued
        /// as one combined task, so the database is refreshed and the list rebuilt before deletion;
        /// only the combined task reports to the caller's callback.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            if (syncState == SyncState.Syncked)
            {
                AsyncTask task = GetClearAllTask(callback, userState);

                WriteConn.AddTaskDelayCommit(task);

                return task;
            }
            else
            {
                var multiTask = new MultiAsyncTask(callback, userState);
                multiTask.Add(GetLoadTask(null, null));
                multiTask.Add(GetClearAllTask(null, null));

                WriteConn.AddTaskDelayCommit(multiTask);
                return multiTask;
            }
        }

        public AsyncTask GetClearAllTask(SyncCompletedHandler callback, object userState)
        {
            ClearAllSyncTask task = new ClearAllSyncTask(this, callback, userState);
            return task;
        }

        /// <summary>
        /// Shared static array; the SupportFileExtensions property returns this same instance.
        /// </summary>
        internal static string[] supportFileExtensions = {
            "mp4", "3gp", "m4v", "mov", "m4p"
        };

        /// <summary>
        /// Sync and Scan reuse the current list when synced, returning a dummy task built with
        /// true, and load otherwise. ClearUp clears everything, and any other purpose throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed,
            object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Sync:
                case PurposeOfPrepareSave.Scan:
                    if (this.SyncState == SyncState.Syncked)
                        return new DummyAsyncTask(true, completed, userState);
                    return this.Load(completed, userState);

                case PurposeOfPrepareSave.ClearUp:
                    return ClearAll(completed, userState);
            }

            throw new ArgumentOutOfRangeException("Purpose");
        }

        /// <summary>
        /// Returns null for every purpose.
        /// </summary>
        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IVideoFolderList Folders
        {
            get { return folderList; }
        }

        /// <summary>
        /// Only folders whose category is not Playlist are summed; with a five-item library folder
        /// and a two-item playlist folder the count is five.
        /// </summary>
        public int VideoCount
        {
            get
            {
                int VideoCount = 0;
                foreach (MovieFolder folder in folderList)
                {
                    if (folder.Category != MediaFolderCategory.Playlist)
                        VideoCount += folder.Items.Count;
                }
                return VideoCount;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.NormalSync | MobileSyncMethods.TrickSync; }
        }

        public ZALRELIN.Device.SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return syncSupports; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        /// <summary>
        /// Built afresh on each read from the device's screen size, for video on the iOS platform.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get
            {
                return EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.IOS);
            }
        }

        public MediaCapacitability Capacitabilities { get { return capacitabilities; } }
    }
}
