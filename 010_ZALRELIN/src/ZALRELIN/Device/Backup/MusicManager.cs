/*
 * Keeps the device's music list in a plist named Music.list, read and written through the device's
 * FileManager. Load clears MusicList and refills it with Music objects built from the stored
 * AudioRecords. Save writes the list's records back. LoadStat wraps Load and refreshes one
 * StatItem with the count and total size after a successful load. The class also exposes
 * playlists, supported extensions, encode parameters and capability flags, and hands the prepare,
 * clear and check calls to its ReadWriteSync base.
 */
using System;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class MusicManager : ReadWriteSync, IMusicManager, IMobilePrepareSaveSync
    {
        private const String MusicListFileName = "Music.list";
        private BackupDevice device;

        /// <summary>
        /// The same StatItem instance is returned to callers, and LoadStat and OnStatLoaded change
        /// its fields in place.
        /// </summary>
        private StatItem statItem = new StatItem();

        private MusicList musicList;
        private Playlists playLists;

        /// <summary>
        /// A static array is returned by reference, so writing into SupportFileExtensions changes
        /// it for every manager.
        /// </summary>
        private static String[] supportFileExtensions = new String[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", 
                                                                       "flac", "wav", "m4r"};
        public MusicManager(BackupDevice device)
        {
            this.device = device;
            this.musicList = new MusicList(this);
            // The playlists are built from the device itself, not from this manager.
            this.playLists = new Playlists(device);
        }

        public IAsyncTask LoadStat(SyncCompletedHandler completed, Object userState)
        {
            // Reports Clean at once if this manager is already synced; otherwise the stat stays
            // Working until OnStatLoaded sets Clean or Error.
            if (this.SyncState == SyncState.Clean)
            {
                this.statItem.statState = SyncState.Clean;
            }
            else
            {
                this.statItem.statState = SyncState.Working;
            }

            // OnStatLoaded is combined before the caller's handler, so the stat numbers are filled
            // in first.
            return this.Load(new SyncCompletedHandler(OnStatLoaded) + completed, userState);
        }

        private void OnStatLoaded(Object sender, SyncCompletedEventArgs e)
        {
            // On failure, Count and Size keep their previous values and only the state changes to
            // Error.
            if (e.IsSuccessCompleted)
            {
                this.statItem.Count = this.musicList.Count;
                this.statItem.Size = this.musicList.TotalSize;
                this.statItem.statState = SyncState.Clean;
                this.statItem.IsDirtied = false;
            }
            else
            {
                this.statItem.statState = SyncState.Error;
            }
        }

        #region ReadWriteSync Members
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first means a reload replaces the list rather than adding to it. If
            // LoadPList returns null the list stays empty and the load still returns true.
            this.musicList.ListClear();
            MusicContent music = this.device.FileManager.LoadPList<MusicContent>(MusicListFileName);
            if (music != null)
            {
                foreach (AudioRecord record in music.Musics)
                {
                    Music media = new Music(this, record);
                    this.musicList.ListAdd(media);
                    // Accepted straight after being added, so a freshly loaded track does not
                    // count as changed.
                    media.AcceptChanges();
                }
            }

            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            MusicContent contents = new MusicContent();
            // The list is accepted before its records are collected, and again only if SavePList
            // returns true. The method returns that result.
            this.musicList.AcceptChanges();
            contents.Musics = this.musicList.GetRecords<AudioRecord>();

            bool ret = this.device.FileManager.SavePList(MusicListFileName, contents);
            if (ret)
            {
                this.musicList.AcceptChanges();
            }

            return ret;
        }
        #endregion

        #region IMusicManager Members
        public BackupDevice Device
        {
            get { return this.device; }
        }

        public IAudioList Musics
        {
            get { return this.musicList; }
        }

        public IPlaylists Playlists
        {
            get { return this.playLists; }
        }

        /// <summary>
        /// Artists, Albums and Genres all return null, so callers must handle a null category list.
        /// </summary>
        public IAudioCategoryList Artists
        {
            get { return null; }
        }

        public IAudioCategoryList Albums
        {
            get { return null; }
        }

        public IAudioCategoryList Genres
        {
            get { return null; }
        }

        public String[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                // Built again on every get from the device's screen size.
                return EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, MediaType.Music, MobilePlatformID.All);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get { 
                return MediaCapacitability.Read | MediaCapacitability.Write; 
            }
        }
        #endregion

        #region IMobilePrepareSaveSync Members

        /// <summary>
        /// The three prepare-save members forward unchanged to the ReadWriteSync base.
        /// </summary>
        IAsyncTask IMobilePrepareSaveSync.ClearAll(SyncCompletedHandler callback, Object userState)
        {
            return base.ClearAll(callback, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return base.PrepareSave(purpose, completed, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return base.CheckSave(purpose, completed, userState);
        }

        #endregion

        #region IMobileStatistics Members

        public IStatItem StatItem
        {
            get { return this.statItem; }
        }

        #endregion
    }
}
