/*
 * Keeps the device's recordings list, stored as the "Recordings.list" plist and read and written
 * through the device FileManager. RecordingManager runs the load and save and keeps a StatItem;
 * RecordingList holds the RecordingMedia items and builds new ones; RecordingMedia wraps one
 * stored record. Loading empties the list, rebuilds one item per stored record and marks each
 * unchanged. Saving collects the items' records and accepts changes once the write succeeds. New
 * items get an id one above the highest id in the list, and bare file names are placed in the
 * card's Recordings folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    using Serialization;

    /// <summary>
    /// Load and save work sits in the OnLoad and OnSave overrides of ReadWriteSync hooks, which
    /// receive the running AsyncTask.
    /// </summary>
    class RecordingManager : ReadWriteSync, IRecordingManager, IMobilePrepareSaveSync
    {
        private BackupDevice device;
        /// <summary>
        /// Created once in the constructor and never replaced; OnLoad empties and refills this same
        /// instance, so a reference obtained from Recordings stays current after a reload.
        /// </summary>
        private RecordingList recordings;
        /// <summary>
        /// The same plist name is used by OnLoad and OnSave, so a save is read back by the next
        /// load.
        /// </summary>
        private const string recordingsListFileName = "Recordings.list";

        public RecordingManager(BackupDevice device)
        {
            this.device = device;
            this.recordings = new RecordingList(this);
        }

        #region IRecordingManager Members

        public BackupDevice Device
        {
            get
            {
                return this.device;
            }
        }

        public IRecodingList Recordings
        {
            get { return this.recordings; }
        }
        #endregion

        #region IMobileResManager members

        /// <summary>
        /// Returns the shared static array itself rather than a copy, so every caller sees the same
        /// instance.
        /// </summary>
        public string[] SupportFileExtensions
        {
            get { return RecordingManager.supportFileExtensions; }
        }
        private static string[] supportFileExtensions = new string[]
        {
            "*",   "mp3", "mp2", "aac", "ogg",  "m4a", "flac", "wav", "m4r"
        };

        public IEncodeParams EncodeParams
        {
            get
            {
                // Built anew on each get from the device's current screen size, for music media on
                // all platforms.
                return Conversion.EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize,
                    MediaType.Music, MobilePlatformID.All);
            }
        }

        #endregion

        #region IMobileMediaCapacitability Members

        public MediaCapacitability Capacitabilities
        {
            // Combined flags: transfer in both directions, plus adding and removing items.
            get { return MediaCapacitability.PC2Mobile | MediaCapacitability.Mobile2PC | MediaCapacitability.Add | MediaCapacitability.Remove; }
        }

        #endregion

        #region IMobileStatistics members

        /// <summary>
        /// Shared by LoadStat and OnStatLoaded and exposed as the same instance through StatItem,
        /// so readers see its state change while a load runs.
        /// </summary>
        private StatItem statItem = new StatItem();

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            // After an earlier successful sync the stat stays marked Success during the reload;
            // otherwise it reads Syncing until OnStatLoaded runs.
            if (this.SyncState == SyncState.Success)
            {
                statItem.statState = SyncState.Success;
            }
            else
            {
                statItem.statState = SyncState.Syncing;
            }

            // OnStatLoaded is chained before the caller's handler, so the count and size are
            // updated before the caller runs.
            return this.Load(new SyncCompletedHandler(this.OnStatLoaded)
                + completed, userState);
        }

        /// <summary>
        /// On success Count and Size are taken from the freshly loaded list, for example three
        /// items of 100, 200 and 300 give Count 3 and Size 600, and the dirty flag clears. On
        /// failure only the state changes to Error; the previous count and size stay.
        /// </summary>
        void OnStatLoaded(object sender, SyncCompletedEventArgs e)
        {
            if (e.IsSuccessCompleted)
            {
                statItem.Count = this.recordings.Count;
                statItem.Size = this.recordings.TotalSize;
                statItem.statState = SyncState.Success;
                statItem.IsDirtied = false;
            }
            else
            {
                statItem.statState = SyncState.Error;
            }
        }

        public IStatItem StatItem
        {
            get { return this.statItem; }
        }
        #endregion

        #region IMobilePrepareSaveSync
        /// <summary>
        /// Explicit prepare-save members hand each call to the inherited implementation with the
        /// same arguments.
        /// </summary>
        IAsyncTask IMobilePrepareSaveSync.ClearAll(SyncCompletedHandler callback, object userState)
        {
            return this.ClearAll(callback, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return this.PrepareSave(purpose, completed, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return this.CheckSave(purpose, completed, userState);
        }
        #endregion

        protected override bool OnLoad(AsyncTask task, object userState)
        {

            // Emptied first, so a reload replaces the items instead of adding copies next to the
            // old ones.
            this.recordings.ListClear();

            RecordingContent content
                = device.FileManager.LoadPList<RecordingContent>(recordingsListFileName);
            // A null plist result leaves the list empty, and the load still reports success.
            if (content != null)
            {
                foreach (RecordingMediaRecord record in content.Recordings)
                {
                    RecordingMedia recording = new RecordingMedia(this, record);
                    this.recordings.ListAdd(recording);
                    // Accepting changes straight after adding marks each loaded item as unchanged,
                    // so only later edits count as pending.
                    recording.AcceptChanges();
                }
            }
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            RecordingContent content = new RecordingContent();
            this.recordings.AcceptChanges();
            content.Recordings = this.recordings.GetRecords<RecordingMediaRecord>();

            // The boolean from SavePList becomes the save result; the second AcceptChanges runs
            // only when the write returned true.
            bool result = device.FileManager.SavePList(recordingsListFileName, content);
            if (result)
            {
                this.recordings.AcceptChanges();
            }
            return result;
        }
    }

    /// <summary>
    /// ListClear and ListAdd are used by the manager's load, while the public Add builds new items
    /// with a fresh id and path.
    /// </summary>
    class RecordingList : ObjectKeyMediaList<RecordingMedia, IRecordingMedia>,
        IRecodingList
    {
        /// <summary>
        /// Supplies the card root path and device access used by Add, and is passed to each new
        /// RecordingMedia.
        /// </summary>
        private RecordingManager owner;
        /// <summary>
        /// Raised from the items in the list on each Add, so new ids never match ids of items
        /// already read in.
        /// </summary>
        private long maxId = 0;
        /// <summary>
        /// Folder under the card root that receives files added by bare name.
        /// </summary>
        private const string recordingsFolder = "Recordings";

        internal RecordingList(RecordingManager owner)
        {
            this.owner = owner;
        }

        #region IRecodingList Members

        public IRecordingMedia Add(string destFileName)
        {
            return Add(destFileName, MediaCategoryType.Recordings);
        }

        /// <summary>
        /// A name with no directory part, such as "memo.m4a", becomes card root/Recordings/memo.m4a
        /// after invalid characters are replaced. A name that already has a directory keeps that
        /// path and is passed whole through ReplaceFileNameInvalidChars.
        /// </summary>
        public IRecordingMedia Add(string destFileName, MediaCategoryType category)
        {
            string fullTextName;
            if (string.IsNullOrEmpty(UnixPath.GetDirectoryName(destFileName)))
            {
                fullTextName = UnixPath.Combine(owner.Device.StorageInfos.Card.RootPath,
                    UnixPath.Combine(RecordingList.recordingsFolder, PathUtils.ReplaceFileNameInvalidChars(destFileName)));
            }
            else
            {
                fullTextName = PathUtils.ReplaceFileNameInvalidChars(destFileName);
            }

            // Every item is scanned, so ids read from the plist count: with ids 3 and 7 present
            // maxId becomes 7 and the new item gets 8. Convert.ToInt64 turns a null id into 0.
            // maxId only grows, so an id freed by a removal is not handed out again while this
            // list lives.
            foreach (IRecordingMedia r in this)
            {
                maxId = Math.Max(maxId, Convert.ToInt64(((IObjectIdKeyDataItem)r).Id));
            }
            RecordingMedia result = new RecordingMedia(owner, ++maxId, fullTextName, MediaCategoryType.Recordings);
            this.Add(result);

            return result;
        }

        /// <summary>
        /// Adds up each item's Size on every get; an empty list gives 0.
        /// </summary>
        public long TotalSize
        {
            get
            {
                long size = 0;
                foreach (IRecordingMedia r in this)
                {
                    size += r.Size;
                }
                return size;
            }
        }

        /// <summary>
        /// Explicit IRecodingList members forward to the base list operations with the same
        /// arguments.
        /// </summary>
        void IRecodingList.Clear()
        {
            base.Clear();
        }

        bool IRecodingList.Remove(IRecordingMedia value)
        {
            return base.Remove(value);
        }

        void IRecodingList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IRecordingMedia IRecodingList.Find(object id)
        {
            return Find(id);
        }

        IRecordingMedia IRecodingList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }

    /// <summary>
    /// File access and metadata come from PlayableMedia; the explicit interface members below
    /// forward to those base members.
    /// </summary>
    class RecordingMedia : PlayableMedia<RecordingMediaRecord>,
        IRecordingMedia, IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IBaseMetaInfo, IObjectIdKeyDataItem, IMobileItemSync
    {
        private RecordingManager owner;

        /// <summary>
        /// Used when loading: the stored record is taken as is, then the store medium is worked out
        /// from the item's path against the device's storage infos.
        /// </summary>
        public RecordingMedia(RecordingManager owner, RecordingMediaRecord record)
            : base()
        {
            this.owner = owner;
            this.Record = record;
            this.StoreMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// Used by RecordingList.Add for a new file: the caller supplies the id, and the media type
        /// is set to Music.
        /// </summary>
        public RecordingMedia(RecordingManager owner, long id, string fullName, MediaCategoryType category)
            : base(fullName, category)
        {
            this.owner = owner;
            this.Id = id;
            this.MediaType = MediaType.Music;
            this.StoreMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// Only the base copy runs; no recording-specific fields are copied here.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
        }

        /// <summary>
        /// Returns the owning device's FileManager, the same one the manager uses for the plist.
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        #region IRecordingMedia Members

        double IPlayableMedia.Duration
        {
            get { return base.Duration; }
        }

        MediaCategoryType IMedia.Category
        {
            get { return base.Category; }
        }

        string IFileMedia.FileName
        {
            get { return base.FileName; }
        }

        string IFileMedia.Path
        {
            get { return base.Path; }
        }

        string IFileMedia.Extension
        {
            get { return base.Extension; }
        }

        string IFileMedia.MimeType
        {
            get { return base.MimeType; }
        }

        StoreMedium IFileMedia.StoreMedium
        {
            get { return base.StoreMedium; }
        }

        MediaAttributes IFileMedia.Attributes
        {
            get { return base.Attributes; }
        }

        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return base.Open(mode, options);
        }

        IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return base.Get(storage, completed, userState);
        }

        IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return base.Put(source, completed, userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            return base.GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return base.SetThumbnail(source, completed, userState);
        }
        string IBaseMedia.Title
        {
            get
            {
                return base.Title;
            }
            set
            {
                base.Title = value;
            }
        }

        MediaType IBaseMedia.MediaType
        {
            get { return MediaType; }
        }

        long IBaseMedia.Size
        {
            get { return base.Size; }
        }

        DateTime IBaseMedia.AddedTime
        {
            get { return base.AddedTime; }
        }

        DateTime IBaseMedia.ModifiedTime
        {
            get { return base.ModifiedTime; }
        }

        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return base.Save(completed, userState);
        }

        string IBaseMetaInfo.Artist
        {
            get
            {
                return base.Artist;
            }
            set
            {
                base.Artist = value;
            }
        }

        string IBaseMetaInfo.Album
        {
            get
            {
                return base.Album;
            }
            set
            {
                base.Album = value;
            }
        }

        string IBaseMetaInfo.Genre
        {
            get
            {
                return base.Genre;
            }
            set
            {
                base.Genre = value;
            }
        }

        int IBaseMetaInfo.Year
        {
            get
            {
                return base.Year;
            }
            set
            {
                base.Year = value;
            }
        }

        /// <summary>
        /// The base Id is returned as object; RecordingList.Add reads it with Convert.ToInt64 when
        /// picking the next id.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return base.Id; }
        }
        #endregion

    }
}
