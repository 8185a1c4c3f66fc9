using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS.COM;
using ZALRELIN.Conversion;
using System.ComponentModel;
using ZALRELIN.Multimedia;

namespace ZALRELIN.Device.IOS
{
    #region IOSMediaManager
    internal class IOSMediaManager : IOSLibManageBase, 
        IMediaLibManager, IMobileTransaction, IStatisticsManager,
        IMobilePrepareSaveSync, IMobileResManager, IMobileListSync, IMobileSync,
        IMobileReadSync, IMobileWriteSync, IPlaylistManager, IMediaCategoryManager,
        IMediaCapacitability
    {
        internal static string[] supportFileExtensions
            = new string[] { "mp4", "3gp", "m4v", "mov", 
                "m4p", "mp3", "m4a", "aac", "wav", "aif", "m4r", "m4b" };

        private MediaCategoryList categories;
        private MusicCategoryList artists = new MusicCategoryList();
        private MusicCategoryList albums = new MusicCategoryList();
        private MusicCategoryList genres = new MusicCategoryList();
        private PlayableMediaList medias;
        private Playlists playlists;
        private SyncState syncState = SyncState.Unload;

        public IOSMediaManager(PodDevice device)
            : base(device)
        {
            medias = new PlayableMediaList(this);
            playlists = new Playlists(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed before the media database.
            base.Dispose(disposing);
            if (disposing && (MediaDB != null))
            {
                MediaDB.Dispose();
            }
        }

        /// <summary>
        /// Categories not listed here get an empty array, not null.
        /// </summary>
        public string[] GetSupportFileExtensions(MediaCategoryType category)
        {
            switch (category)
            {
                case MediaCategoryType.Movie:
                case MediaCategoryType.MusicVideo:
                case MediaCategoryType.TVShow:
                case MediaCategoryType.HomeVideos:
                    return IOSMovieManager.supportFileExtensions;

                case MediaCategoryType.Music:
                case MediaCategoryType.Audiobooks:
                    return IOSMusicManager.supportFileExtensions;

                case MediaCategoryType.Podcast:
                case MediaCategoryType.iTunesU:
                    return IOSMediaManager.supportFileExtensions;

                default:
                    return new string[] { };
            }
        }

        public IEncodeParams GetEncodeParams(MediaType sourceMediaType,
            MediaCategoryType toCategory)
        {
            MediaType targetMediaType = MediaType.Video;
            switch (toCategory)
            {
                case MediaCategoryType.Movie:
                case MediaCategoryType.MusicVideo:
                case MediaCategoryType.TVShow:
                case MediaCategoryType.HomeVideos:
                    targetMediaType = MediaType.Video;
                    break;

                case MediaCategoryType.Music:
                case MediaCategoryType.Audiobooks:
                    targetMediaType = MediaType.Audio;
                    break;

                case MediaCategoryType.Podcast:
                case MediaCategoryType.iTunesU:
                    // Podcast and iTunes U targets keep audio only when the source is audio. Any
                    // other source stays video.
                    if (sourceMediaType == MediaType.Audio)
                    {
                        targetMediaType = MediaType.Audio;
                    }
                    break;
            }

            // Encoding parameters depend on the device screen size and the chosen target type.
            return EPEncodeParams.Build(device.DeviceInfo.ScreenSize,
                targetMediaType, MobilePlatformID.Apple);
        }
        public IEncodeParams EncodeParams
        {
            get
            {
                return EPEncodeParams.Build(device.DeviceInfo.ScreenSize,
                    MediaType.Video, MobilePlatformID.Apple);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Rate |
                    MediaCapacitability.LastCheckTime |
                    MediaCapacitability.PlayCount;
            }
        }

        public string[] SupportFileExtensions
        {
            get
            {

                return supportFileExtensions;
            }
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The state is set to Loading before the task is queued, so callers see it
            // immediately.
            syncState = SyncState.Loading;
            LoadAsyncTask task = GetLoadTask(callback, userState);
            device.MediaReadConn.Add(task);
            task.Start();
            return task;
        }
        private LoadAsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            LoadAsyncTask task = new LoadAsyncTask(this, callback, userState);
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            MultiAsyncTask task = GetSaveTask(allCompleted, itemCompleted, userState);
            // The save is queued with delayed commit, so each changed item gets its own task
            // inside one batch.
            device.MediaWriteConn.AddTaskDelayCommit(task);
            return task;
        }
        private MultiAsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);
            // Only items reported by GetChanges are saved. With no changes, the task has no
            // children.
            foreach (PlayableMedia media in medias.GetChanges())
            {
                task.Add(media.GetSaveTask(itemCompleted, userState));
            }
            return task;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task;
            // Clearing needs a loaded state. If the manager is not loaded, a load and a clear are
            // queued as one composite task. The inner tasks get null callbacks, so only the
            // composite reports back.
            if (syncState == SyncState.Loaded)
            {
                task = GetClearAllTask(callback, userState);
                device.MediaWriteConn.AddTaskDelayCommit(task);
                return task;
            }
            else
            {
                MultiAsyncTask sumTask = new MultiAsyncTask(callback, userState);
                sumTask.Add(GetLoadTask(null, null));
                sumTask.Add(GetClearAllTask(null, null));
                device.MediaWriteConn.AddTaskDelayCommit(sumTask);
                return sumTask;
            }
        }
        public AsyncTask GetClearAllTask(SyncCompletedHandler callback, object userState)
        {
            ClearAllSyncTask task = new ClearAllSyncTask(this, callback, userState);
            return task;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
            SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.ViewDiff:
                case PurposeOfPrepareSave.Sync:
                    // When the manager is already loaded, no reload happens and a completed dummy
                    // task is returned. Otherwise, loading is the preparation step.
                    if (this.SyncState == SyncState.Loaded)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return this.Load(completed, userState);
                    }

                case PurposeOfPrepareSave.ClearAll:
                    return this.ClearAll(completed, userState);

                default:
                    // Any purpose other than ViewDiff, Sync or ClearAll is rejected.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose,
            SyncCompletedHandler completed, object userState)
        {
            // No pre-save check is done. Callers get null.
            return null;
        }

        #region RepairTask
#if ITUNESCDB_ENGINE // rebuilds the track database through the native track-database engine (iTunesCDBHelper), which is not there; nothing creates this task
        private class RepairTask : AsyncExecuteTask
        {
            private IOSMediaManager mediaManger;
            public RepairTask(IOSMediaManager manger, SyncCompletedHandler complete, object userState)
                : base(manger, userState, complete)
            {
                mediaManger = manger;
            }
            protected override void OnExecute()
            {
                PodDevice device = mediaManger.device;
                IMediaDB iMediaDB = this.mediaManger.MediaDB;

                // Only the first mounted drive is used. With no drive, the task completes without
                // doing anything.
                DriveInfo[] drives = device.Connection.DeviceInfo.DeviceNode.MountDrives;
                if (drives.Length > 0)
                {
                    string ipodDriveName = drives[0].RootDirectory.Name;
                    string mediaDir = Path.Combine(ipodDriveName, @"iPod_Control\Music");

                    string[] mediafiles = GetMediaFiles(mediaDir);
                    if (mediafiles != null && mediafiles.Length > 0)
                    {
                        int allcount = mediafiles.Length;

                        iTunesCDB cdb;
                        // Files are only added if a new database could be created. Otherwise the
                        // task completes without adding anything.
                        bool result = iTunesCDBHelper.RepairediTunesCDBFile(1, device.BaseDevice.ProductType, string.Empty, device.BaseDevice.UDID, out cdb);
                        if (result)
                        {
                            // Progress is spread evenly over the files. For example, 250 files
                            // give 0.4 per file, so file 100 reports 40 and the last file reports
                            // 100.
                            double step = 100.0 / allcount;
                            int num = 1;

                            // Ids are sequential from the starting value. They advance even when a
                            // file fails to parse, which leaves gaps.
                            long mediaId = NanoCommonMethods.GetPid();
                            List<string> locations = new List<string>();
                            foreach (string mediafile in mediafiles)
                            {
                                // A file that cannot be opened or parsed comes back as null and is
                                // skipped. The shared location list is passed to every call.
                                iPodMedia media = GetiPodMeida(mediaId, mediafile, ipodDriveName, locations);
                                if (media != null)
                                {
                                    iTunesCDBHelper.AddMedia(cdb, media, media.Category);
                                }

                                this.OnProgress((int)(num * step));
                                num++;
                                mediaId++;
                            }
                        }
                    }
                }

                FireComplete();
            }
            private iPodMedia GetiPodMeida(long mediaId, string mediapath, string driveName, List<string> locationlist)
            {
                try
                {
                    string fileName = Path.GetFileName(mediapath);

                    #region Create thumb
                    Bitmap thumb;
                    #endregion
                    iPodMedia media = new iPodMedia();
                    media.Id = mediaId;
                    using (FileStream fs = new FileStream(mediapath, FileMode.Open, FileAccess.Read))
                    {
                        iPodMediaDataManger.ParseMediaStream(media, fileName, fs, MediaDBCategoryType.All, driveName, locationlist, out thumb);
                        fs.Close();
                    }
                    return media;
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("GetiPodMeida failed: ", ex);
                }
                return null;
            }
            private string[] GetMediaFiles(string mediadir)
            {
                try
                {
                    if (Directory.Exists(mediadir))
                    {
                        List<string> filelist = new List<string>();
                        // This pattern list is narrower than supportFileExtensions. For example,
                        // 3gp, m4p and aac files on the player are not picked up here.
                        string[] types = { "*.mp4", "*.m4v", "*.mp3", "*.m4a", "*.m4b", "*.wav", "*.m4r", "*.mov", "*.aif" };
                        foreach (string type in types)
                        {
                            string[] files = Directory.GetFiles(mediadir, type, SearchOption.AllDirectories);
                            if (files != null && files.Length > 0)
                            {
                                filelist.AddRange(files);
                            }
                        }
                        return filelist.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("GetMediaFiles failed: ", ex);
                }

                // Null means the folder is missing or listing failed. The caller treats null the
                // same as finding no files.
                return null;
            }
        }
#endif
        #endregion RepairTask
        #region SupendSyncAsyncTask
        private class SupendSyncAsyncTask : AsyncExecuteTask
        {
            private IOSMediaManager mediaManager;
            public SupendSyncAsyncTask(IOSMediaManager mediaManager, SyncCompletedHandler complete)
                : base(mediaManager, null, complete)
            {
                this.mediaManager = mediaManager;
            }
            protected override void OnExecute()
            {
                mediaManager.MediaDB.SuspendSync();
                FireComplete();
            }
        }
        #endregion
        #region PerformSyncAsyncTask
        private class PerformSyncAsyncTask : AsyncExecuteTask
        {
            private IOSMediaManager mediaManager;
            public PerformSyncAsyncTask(IOSMediaManager mediaManager, SyncCompletedHandler complete, object userState)
                : base(mediaManager, userState, complete)
            {
                this.mediaManager = mediaManager;
            }
            protected override void OnExecute()
            {
                mediaManager.MediaDB.PerformSync();
                FireComplete();
            }
        }
        #endregion
        #region LoadAsyncTask
        class LoadAsyncTask : AsyncExecuteTask
        {
            IOSMediaManager mediaManager;

            public LoadAsyncTask(IOSMediaManager mediaManager,
                SyncCompletedHandler complete, object userState)
                : base(mediaManager, userState, complete)
            {
                this.mediaManager = mediaManager;
            }

            protected override void OnExecute()
            {
                PodDevice device = mediaManager.device;
                IMediaDB iMediaDB = this.mediaManager.MediaDB;
                SyncResult = SyncResult.OK;
                // A pending database operation ends the load early. The state becomes Loaded but
                // the result is Failed, and the current lists are left as they were.
                if (iMediaDB.HasOperation)
                {
                    mediaManager.syncState = SyncState.Loaded;
                    SyncResult = SyncResult.Failed;
                    FireComplete();
                    return;
                }

                // Progress for the refresh and the list rebuild is split into two steps.
                StepsProgress prog = new StepsProgress(this, 2);
                // A failed refresh marks the library Corrupted and passes on the refresh error
                // text.
                bool ok = iMediaDB.Refresh(true, prog);
                if (!ok)
                {
                    mediaManager.syncState = SyncState.Corrupted;
                    errorText = prog.ErrorText;
                    SyncResult = SyncResult.Failed;
                    FireComplete();
                    return;
                }

                try
                {
                    lock (mediaManager.medias.SyncRoot)
                    {
                        Dictionary<long, PlayableMedia> mediaLoc
                            = new Dictionary<long, PlayableMedia>();
                        Dictionary<long, PlayableMedia> mediaChecked
                            = new Dictionary<long, PlayableMedia>();
                        // Items flagged as removed from the device or checked for adding are kept
                        // aside by Id before the list is cleared, so those local edits survive a
                        // reload. Two such items with the same Id make Dictionary.Add throw, which
                        // the catch below reports as Corrupted.
                        for (int i = mediaManager.medias.Count - 1; i >= 0; i--)
                        {
                            PlayableMedia media = (PlayableMedia)mediaManager.medias[i];
                            if ((media.Attributes & MediaAttribute.IsRemovedFromDevice) ==
                                MediaAttribute.IsRemovedFromDevice)
                            {
                                mediaLoc.Add(media.Id, media);
                            }
                            if ((media.Attributes & MediaAttribute.IsCheckAddToDevice) ==
                                MediaAttribute.IsCheckAddToDevice)
                            {
                                mediaChecked.Add(media.Id, media);
                            }
                        }
                        mediaManager.medias.ListClear();
                        mediaManager.albums.Clear();
                        mediaManager.artists.Clear();
                        mediaManager.genres.Clear();

                        Dictionary<string, string> artistdic = new Dictionary<string, string>();
                        Dictionary<string, string> alumdic = new Dictionary<string, string>();
                        Dictionary<string, string> genredic = new Dictionary<string, string>();

                        MediaDBCategoryType dbcategory = iMediaDB.GetSupportCategory();
                        Media[] medias = iMediaDB.GetMedias(dbcategory);
                        // When this reports true, the load stops with state Unload and without
                        // FireComplete. The finally block still calls EndRead.
                        if (IProgressHelper.Async(prog, 10))
                        {
                            prog.FinalComplete();
                            mediaManager.syncState = SyncState.Unload;
                            return;
                        }
                        foreach (Media media in medias)
                        {
                            // A database record whose Id matches a kept item is skipped, so the
                            // local object is used instead of the device copy.
                            if (!mediaChecked.ContainsKey(media.Id) &&
                                !mediaLoc.ContainsKey(media.Id))
                            {
                                PlayableMedia playMeida = new PlayableMedia(media);
                                mediaManager.medias.Add(playMeida);
                                // Freshly loaded items are marked unchanged so GetChanges in Save
                                // does not pick them up.
                                playMeida.AcceptChanges();
                                CheckAddCategory(media.Artist, artistdic, mediaManager.artists);
                                CheckAddCategory(media.Album, alumdic, mediaManager.albums);
                                CheckAddCategory(media.Genre, genredic, mediaManager.genres);
                            }
                        }
                        // This is the same early exit as above, at the 60 mark, once the device
                        // records are in the list.
                        if (IProgressHelper.Async(prog, 60))
                        {
                            prog.FinalComplete();
                            mediaManager.syncState = SyncState.Unload;
                            return;
                        }
                        
                        foreach (KeyValuePair<long, PlayableMedia> kv in mediaLoc)
                        {
                            // Kept items that exist only on the device are dropped. All others are
                            // re-added with ListAdd and fill the category lists too.
                            if (kv.Value.ItemState != DataItemState.OnlyOnDevice)
                            {
                                mediaManager.medias.ListAdd(kv.Value);
                                CheckAddCategory(kv.Value.Artist, artistdic, mediaManager.artists);
                                CheckAddCategory(kv.Value.Album, alumdic, mediaManager.albums);
                                CheckAddCategory(kv.Value.Genre, genredic, mediaManager.genres);
                            }
                        }

                        foreach (KeyValuePair<long, PlayableMedia> kv in mediaChecked)
                        {
                            if (kv.Value.ItemState != DataItemState.OnlyOnDevice)
                            {
                                mediaManager.medias.ListAdd(kv.Value);
                                CheckAddCategory(kv.Value.Artist, artistdic, mediaManager.artists);
                                CheckAddCategory(kv.Value.Album, alumdic, mediaManager.albums);
                                CheckAddCategory(kv.Value.Genre, genredic, mediaManager.genres);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format(
                        "MediaManager Load Exceptiong: {0}", ex.Message), LogLevel.Normal);
                    syncResult = SyncResult.Failed;
                    mediaManager.syncState = SyncState.Corrupted;
                    FireComplete();
                    return;
                }
                finally
                {
                    if (iMediaDB != null)
                    {
                        iMediaDB.EndRead();
                    }
                }
                // Loaded is set only on the success path, after EndRead has run in the finally
                // block.
                mediaManager.syncState = SyncState.Loaded;
                FireComplete();
            }
            /// <summary>
            /// Category names are unique and case-sensitive (default Dictionary comparer). Null or
            /// empty names are ignored. New entries get id 0.
            /// </summary>
            private void CheckAddCategory(string name, Dictionary<string, string> dict,
                MusicCategoryList list)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    string value;
                    if (!dict.TryGetValue(name, out value))
                    {
                        dict.Add(name, name);
                        MusicCategory category = new MusicCategory(0, name);
                        list.Add(category);
                    }
                }
            }
            protected override void OnComplete(EventArgs e)
            {
                mediaManager.medias.IncVersion();
                base.OnComplete(e);
            }
        }
        #endregion
        #region ClearAllSyncTask
        private class ClearAllSyncTask : AsyncExecuteTask
        {
            private IOSMediaManager mediaManager;
            private PodDevice device;

            public ClearAllSyncTask(IOSMediaManager mediaManager,
                SyncCompletedHandler callback, object userState)
                : base(mediaManager, userState, callback)
            {
                if (mediaManager == null)
                {
                    throw new ArgumentNullException("musicManager");
                }
                this.mediaManager = mediaManager;
                device = mediaManager.device;

                if (mediaManager == null)
                {
                    throw new ArgumentException("musicManager`s Device is Null");
                }

            }

            protected override void OnExecute()
            {
                // The state stays Saving until OnComplete sets it to Loaded or Corrupted.
                mediaManager.syncState = SyncState.Saving;
                mediaManager.medias.ListClear();
                mediaManager.albums.Clear();
                mediaManager.artists.Clear();
                mediaManager.genres.Clear();
                mediaManager.playlists.Clear();

                IMediaDB iMediaDB = mediaManager.MediaDB;
                try
                {
                    // Sync is suspended for the whole deletion. The finally block resumes it even
                    // if a delete or Clear throws, so the changes are committed together.
                    iMediaDB.SuspendSync();

                    foreach (IPlayListInfo item in iMediaDB.GetPlaylists())
                    {
                        // Hidden playlists are kept. Only visible ones are deleted.
                        if (item.Hidden)
                        {
                            continue;
                        }
                        iMediaDB.DeletePlaylist(item.Id, Progress.Empty);
                    }
                    // Only the categories the database reports as supported are cleared, and this
                    // task receives the progress.
                    iMediaDB.Clear(iMediaDB.GetSupportCategory(), this);
                }
                finally
                {
                    iMediaDB.PerformSync();
                }
            }
            protected override void OnComplete(EventArgs e)
            {
                // Success leaves the manager in Loaded state with empty lists. Any other result
                // marks it Corrupted.
                if (syncResult == SyncResult.OK)
                {
                    mediaManager.syncState = SyncState.Loaded;
                    mediaManager.playlists.AcceptChanges();
                    mediaManager.playlists.AcceptChanges();
                }
                else
                {
                    mediaManager.syncState = SyncState.Corrupted;
                }

                base.OnComplete(e);
            }
        }
        #endregion

        #region CountGetAsyncTask
        class CountGetAsyncTask : AsyncExecuteTask
        {
            IOSMediaManager mediaManager;

            public CountGetAsyncTask(IOSMediaManager mediaManager,
                SyncCompletedHandler complete)
                : base(mediaManager, null, complete)
            {
                this.mediaManager = mediaManager;
            }

            protected override void OnExecute()
            {
                int count = 0;
                long size = 0;
                IMediaDB dbApi = mediaManager.MediaDB;
                // The database is refreshed before counting so the totals reflect the device.
                dbApi.Refresh(new Progress());
                // Counts and sizes are summed across categories. Categories that map to the same
                // database category, such as Movie and HomeVideos, are each counted.
                foreach (MediaCategory category in mediaManager.Categories)
                {
                    int n;
                    dbApi.GetMediaCount(out n, CategoryToDBCategory(category.CategoryType));
                    long v;
                    dbApi.GetMediaSize(out v, CategoryToDBCategory(category.CategoryType), new Progress());
                    count += n;
                    size += v;
                }

                // The statistics are replaced in one assignment, so readers see either the old
                // pair or the new one.
                mediaManager.statItem = new StatItem(count, size);

                FireComplete();
            }
        }
        #endregion

        /// <summary>
        /// The counting task runs on the read connection, like Load.
        /// </summary>
        public IAsyncTask LoadCount(SyncCompletedHandler callback)
        {
            CountGetAsyncTask task = new CountGetAsyncTask(this, callback);
            device.MediaReadConn.Add(task);
            task.Start();
            return task;
        }

        /// <summary>
        /// Both Video and HomeVideos map to the database Movie category, and unknown values fall
        /// back to Music. For example, HomeVideos goes to Movie, and converting Movie back gives
        /// Movie, not HomeVideos.
        /// </summary>
        public static MediaDBCategoryType CategoryToDBCategory(MediaCategoryType category)
        {
            switch (category)
            {
                case MediaCategoryType.Music:
                    return MediaDBCategoryType.Music;
                case MediaCategoryType.Movie:
                case MediaCategoryType.Video:
                    return MediaDBCategoryType.Movie;
                case MediaCategoryType.Podcast:
                    return MediaDBCategoryType.Podcast;
                case MediaCategoryType.Audiobooks:
                    return MediaDBCategoryType.Audiobook;
                case MediaCategoryType.iTunesU:
                    return MediaDBCategoryType.iTunesU;
                case MediaCategoryType.MusicVideo:
                    return MediaDBCategoryType.MusicVideo;
                case MediaCategoryType.TVShow:
                    return MediaDBCategoryType.TVShow;
                case MediaCategoryType.HomeVideos:
                    return MediaDBCategoryType.Movie;
                default:
                    return MediaDBCategoryType.Music;
            }
        }

        /// <summary>
        /// Unknown database categories come back as Music.
        /// </summary>
        public static MediaCategoryType DBCategoryToCategory(MediaDBCategoryType category)
        {
            switch (category)
            {
                case MediaDBCategoryType.Music:
                    return MediaCategoryType.Music;
                case MediaDBCategoryType.Movie:
                    return MediaCategoryType.Movie;
                case MediaDBCategoryType.Podcast:
                    return MediaCategoryType.Podcast;
                case MediaDBCategoryType.Audiobook:
                    return MediaCategoryType.Audiobooks;
                case MediaDBCategoryType.iTunesU:
                    return MediaCategoryType.iTunesU;
                case MediaDBCategoryType.MusicVideo:
                    return MediaCategoryType.MusicVideo;
                case MediaDBCategoryType.TVShow:
                    return MediaCategoryType.TVShow;
                case MediaDBCategoryType.HomeVideos:
                    return MediaCategoryType.HomeVideos;
                default:
                    return MediaCategoryType.Music;
            }
        }
        /// <summary>
        /// Any database type other than audio, photo or video maps to Unknown.
        /// </summary>
        public static MediaType DBMediaTypeToMediaType(MediaDBType mediatype)
        {
            switch (mediatype)
            {
                case MediaDBType.Audio:
                    return MediaType.Audio;
                case MediaDBType.Photo:
                    return MediaType.Photo;
                case MediaDBType.Video:
                    return MediaType.Video;
                default:
                    return MediaType.Unknown;
            }
        }

        #region IMediaManager Members

        internal MediaCategoryList Categories
        {
            get
            {
                if (this.categories == null)
                    this.categories = new MediaCategoryList(this);
                return this.categories;
            }
        }

        IMediaCategoryList IMediaLibManager.Categories
        {
            get
            {
                return Categories;
            }
        }

        public IPlayableMediaList Medias
        {
            get
            {
                return this.medias;
            }
        }

        public IPlaylists Playlists
        {
            get
            {
                return this.playlists;
            }
        }

        public IAudioCategoryList Artists
        {
            get
            {
                return this.artists;
            }
        }

        public IAudioCategoryList Albums
        {
            get
            {
                return this.albums;
            }
        }

        public IAudioCategoryList Genres
        {
            get
            {
                return this.genres;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.PrepareSaveSync | MobileSyncMethods.ListSync;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return medias.SyncVersion;
            }
        }

        #endregion

        StatItem statItem = new StatItem();
        public StatItem StatItem { get { return statItem; } }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MediaDB.SyncSupports;
            }
        }

        const MobileSyncMethods mobileSyncMethods
            = MobileSyncMethods.PrepareSaveSync | MobileSyncMethods.ListSync;
    }
    #endregion

    #region PlayableMediaList
    internal class PlayableMediaList
        : DataItemList<PlayableMedia, IPlayableMedia>, IPlayableMediaList
    {
        private IOSMediaManager owner;
        public PlayableMediaList(IOSMediaManager owner)
        {
            this.owner = owner;
        }
        #region IPlayableMediaList Members

        IPlayableMedia IPlayableMediaList.Find(object id)
        {
            // The id must be a boxed long. Any other type throws InvalidCastException.
            return this.Find((long)id);
        }

        public IPlayableMedia Find(long id)
        {
            // This is a linear search, and the first item with a matching Id is returned.
            foreach (IPlayableMedia meida in this)
            {
                if (id.Equals(meida.Id))
                    return meida;
            }

            return null;
        }

        public IPlayableMedia Find(string path)
        {
            foreach (IPlayableMedia media in this)
            {
                // The path comparison is case-sensitive and culture-aware. The first match wins.
                if (string.Compare(media.Path, path) == 0)
                    return media;
            }

            return null;
        }

        public IPlayableMedia Add(string destFileName, MediaCategoryType category)
        {
            PlayableMedia item = new PlayableMedia(destFileName, category);
            long id;

            // The database assigns the id before the item enters the list, so Find(long) can
            // locate it right away.
            owner.MediaDB.BeginAddMedia(out id, IOSMediaManager.CategoryToDBCategory(category));
            item.Assign(id);

            this.Add(item);

            return item;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            // Items added to the device or to the list get this list as their parent.
            if ((e.Action == DataItemAction.AddedToDevice) ||
                (e.Action == DataItemAction.AddedToList))
            {
                PlayableMedia playlist = (PlayableMedia)e.DataItem;
                playlist.Parent = this;
            }
        }

        #endregion

        public IOSMediaManager MediaManager
        {
            get
            {
                return owner;
            }
        }

        #region IDataItemList<IPlayableMedia> Members

        bool IPlayableMediaList.Contains(IPlayableMedia value)
        {
            return base.Contains(value);
        }

        void IPlayableMediaList.Clear()
        {
            base.Clear();
        }

        bool IPlayableMediaList.Remove(IPlayableMedia value)
        {
            return base.Remove(value);
        }

        void IPlayableMediaList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPlayableMedia IPlayableMediaList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
    #endregion
}
