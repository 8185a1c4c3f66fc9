/*
 * Keeps the device's ringtone list, stored as the "Ringtones.list" plist and read and written
 * through the device FileManager. RingtoneManager runs the load and save and fills a StatItem
 * after each load. RingtoneList holds the Ringtone items, and its Add builds a path and id for a
 * new file. Ringtone wraps one stored record and adds a ringtone Type kept in that record. Loading
 * empties the list and rebuilds one item per stored record, marked unchanged; saving collects the
 * records and accepts changes once the write succeeds.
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
    class RingtoneManager : ReadWriteSync, IRingtoneManager, IMobilePrepareSaveSync
    {
        /// <summary>
        /// The same plist name is used by OnLoad and OnSave, so a save is what the next load reads
        /// back.
        /// </summary>
        private const string RingtoneListFileName = "Ringtones.list";
        private BackupDevice device;
        /// <summary>
        /// Created once in the constructor; OnLoad clears and refills this instance instead of
        /// replacing it, so the Ringtones reference stays current.
        /// </summary>
        private RingtoneList ringtones;

        public RingtoneManager(BackupDevice device)
        {
            this.device = device;
            this.ringtones = new RingtoneList(this);
        }

        #region IRingtoneManager Members

        public BackupDevice Device
        {
            get
            {
                return this.device;
            }
        }

        public IRingtoneList Ringtones
        {
            get { return this.ringtones; }
        }

        #endregion

        #region IMobileResManager members
        /// <summary>
        /// Returns the shared static array itself, not a copy, so every caller sees the same
        /// instance.
        /// </summary>
        public string[] SupportFileExtensions
        {
            get { return RingtoneManager.supportFileExtensions; }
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
            // Combined flags: transfer in both directions, plus adding and removing ringtones.
            get { return MediaCapacitability.PC2Mobile | MediaCapacitability.Mobile2PC | MediaCapacitability.Add | MediaCapacitability.Remove; }
        }

        #endregion

        #region IMobileStatistics members

        /// <summary>
        /// Shared by LoadStat and OnStatLoaded and exposed as the same instance through StatItem,
        /// so its state can be read while a load is running.
        /// </summary>
        private StatItem statItem = new StatItem();

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            // A list already synced successfully keeps its stat marked Success while reloading;
            // otherwise the stat reads Syncing until OnStatLoaded runs.
            if (this.SyncState == SyncState.Success)
            {
                statItem.statState = SyncState.Success;
            }
            else
            {
                statItem.statState = SyncState.Syncing;
            }

            // OnStatLoaded is chained before the caller's handler, so the caller sees the new
            // count and size.
            return this.Load(new SyncCompletedHandler(this.OnStatLoaded)
                + completed, userState);
        }

        /// <summary>
        /// On success the stat takes the new item count and summed size, for example two ringtones
        /// of 40 and 60 give Count 2 and Size 100, then marks itself clean. On failure only the
        /// state becomes Error and the old figures stay.
        /// </summary>
        void OnStatLoaded(object sender, SyncCompletedEventArgs e)
        {
            if (e.IsSuccessCompleted)
            {
                statItem.Count = this.ringtones.Count;
                statItem.Size = this.ringtones.TotalSize;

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
             // Emptied first, so loading twice does not leave two copies of each ringtone.
             this.ringtones.ListClear();

             RingtoneContent content = device.FileManager.LoadPList<RingtoneContent>(RingtoneListFileName);
             // A null plist result leaves the list empty, and the load still returns true.
             if (content != null)
             {
                 foreach (RingtoneRecord record in content.Ringtones)
                 {
                     Ringtone ringtone = new Ringtone(this, record);
                     this.ringtones.ListAdd(ringtone);
                     // Accepted right after adding, so loaded ringtones start with no pending
                     // changes and only later edits show as changed.
                     ringtone.AcceptChanges();
                 }
             }

             return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            RingtoneContent content = new RingtoneContent();
            this.ringtones.AcceptChanges();
            content.Ringtones = this.ringtones.GetRecords<RingtoneRecord>();

            // The result of SavePList becomes the save result; the second AcceptChanges runs only
            // when the write returned true.
            bool result = device.FileManager.SavePList(RingtoneListFileName, content);
            if (result)
            {
                this.ringtones.AcceptChanges();
            }
            return result;
        }
    }

    /// <summary>
    /// The manager's load uses ListClear and ListAdd directly, while the public Add builds a new
    /// Ringtone with a fresh id and path.
    /// </summary>
    class RingtoneList : ObjectKeyMediaList<Ringtone, IRingtone>,
        IRingtoneList
    {
        /// <summary>
        /// Supplies the card root path for Add and is passed to each new Ringtone.
        /// </summary>
        private RingtoneManager owner;
        /// <summary>
        /// Starts at zero and is raised to the highest id in the list before each Add, so new ids
        /// do not match ids of items read from the plist.
        /// </summary>
        private long maxId = 0;
        /// <summary>
        /// Folder under the card root that receives files added by bare name.
        /// </summary>
        private const string ringTonesFolder = "Ringtones";

        internal RingtoneList(RingtoneManager owner)
        {
            this.owner = owner;
        }

        #region IRingtoneList
        public IRingtone Add(string destFileName)
        {
            return Add(destFileName, MediaCategoryType.Ringtones);
        }

        /// <summary>
        /// A bare name such as "ring.m4r" becomes card root/Ringtones/ring.m4r after invalid
        /// characters are replaced; a name that already has a directory keeps its path and is
        /// passed whole through ReplaceFileNameInvalidChars.
        /// </summary>
        public IRingtone Add(string destFileName, MediaCategoryType category)
        {
            string fullTextName;
            if (string.IsNullOrEmpty(UnixPath.GetDirectoryName(destFileName)))
            {
                fullTextName = UnixPath.Combine(owner.Device.StorageInfos.Card.RootPath,
                    UnixPath.Combine(RingtoneList.ringTonesFolder, PathUtils.ReplaceFileNameInvalidChars(destFileName)));
            }
            else
            {
                fullTextName = PathUtils.ReplaceFileNameInvalidChars(destFileName);
            }

            // Scans all items so ids read from the plist are counted: with ids 1, 4 and 2 present
            // maxId becomes 4 and the new ringtone gets 5. Convert.ToInt64 reads a null id as 0.
            // Because maxId never drops, ids freed by removals are not reused while this list
            // lives.
            foreach (IRingtone r in this)
            {
                maxId = Math.Max(maxId, Convert.ToInt64(((IObjectIdKeyDataItem)r).Id));
            }

            Ringtone result = new Ringtone(owner, ++maxId, fullTextName, MediaCategoryType.Ringtones);
            this.Add(result);

            return result;
        }

        /// <summary>
        /// Recomputed on every get by adding each ringtone's Size; an empty list gives 0.
        /// </summary>
        public long TotalSize
        {
            get
            {
                long size = 0;
                foreach (IRingtone r in this)
                {
                    size += r.Size;
                }
                return size;
            }
        }

        /// <summary>
        /// Explicit IRingtoneList members forward to the base list operations with the same
        /// arguments.
        /// </summary>
        void IRingtoneList.Clear()
        {
            base.Clear();
        }

        bool IRingtoneList.Remove(IRingtone value)
        {
            return base.Remove(value);
        }

        void IRingtoneList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IRingtone IRingtoneList.Find(object id)
        {
            return Find(id);
        }

        IRingtone IRingtoneList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }

    /// <summary>
    /// Adds a ringtone Type to PlayableMedia, stored in the record so it is saved with the rest of
    /// the item's data.
    /// </summary>
    class Ringtone : PlayableMedia<RingtoneRecord>,
        IRingtone
    {
        private RingtoneManager owner;


        /// <summary>
        /// Used when loading: the stored record is taken as is, then the store medium is derived
        /// from the item's path against the device's storage infos.
        /// </summary>
        public Ringtone(RingtoneManager owner, RingtoneRecord record)
            : base()
        {
            this.owner = owner;
            this.Record = record;
            this.StoreMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// Used by RingtoneList.Add for a new file: the caller supplies the id, and the media type
        /// is set to Music.
        /// </summary>
        public Ringtone(RingtoneManager owner, long id, string fullName, MediaCategoryType category)
            : base(fullName, category)
        {
            this.owner = owner;
            this.Id = id;
            this.MediaType = MediaType.Music;
            this.StoreMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// After the base copy, the Type is copied too when the source is an IRingtone; any other
        /// source only gets the base fields copied.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            IRingtone src = source as IRingtone;
            if (src != null)
            {
                Record.Type = src.Type;
            }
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

        #region IRingtone Members

        /// <summary>
        /// Reads and writes straight through to the record, so a changed Type is written by the
        /// next save.
        /// </summary>
        public RingtoneType Type
        {
            get
            {
                return Record.Type;
            }
            set
            {
                Record.Type = value;
            }
        }

        /// <summary>
        /// Explicit interface members from here on forward to the matching PlayableMedia base
        /// members.
        /// </summary>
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
        /// Returns the Id as object; RingtoneList.Add reads it with Convert.ToInt64 when choosing
        /// the next id.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Id; }
        }
        #endregion


    }
}
