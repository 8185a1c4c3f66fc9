/*
 * Presents the media on an iTunes-style device as read-only video playlists, and adds storage,
 * date and DataRow helpers around them. ItunesDeviceCore.UpdateDevice reads the device's iTunes
 * database file. It keeps entries whose file exists and whose extension is on the video whitelist,
 * and wraps each one as an ItunesMedia inside a single RootVideos playlist held by
 * ItunesMediaCollection. Each playlist owns an ItunesMediaList, and each media item reaches its
 * device core back through its playlist. ItunesStorageInformation reports fixed sync and load
 * states, and DataHelper turns DataRow cells into typed values, with sentinel results for DBNull
 * or failed conversions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using WUL.Localization;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Reports storage for music, photos and videos through one StorageUsage each. The constructor
    /// sets only the category and name, so every size starts at zero, and sync queries get constant
    /// answers.
    /// </summary>
    internal class ItunesStorageInformation : IStorageInformation, ISyncState
    {
        private ItunesDevice m_Device;

        private StorageUsage m_Music;

        private StorageUsage m_Photos;

        private StorageUsage m_Videos;

        private int m_SyncVersion;

        public ItunesStorageInformation(ItunesDevice device)
        {
            m_Device = device;
            m_Music = new StorageUsage(ContentCategory.Music, "Music");
            m_Photos = new StorageUsage(ContentCategory.Photos, "Photos");
            m_Videos = new StorageUsage(ContentCategory.Videos, "Videos");
        }

        /// <summary>
        /// Copies the delegate to a local first so that an unsubscribe between the null check and
        /// the call cannot leave a null handler to invoke.
        /// </summary>
        private void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void Refresh()
        {
        }

        public IStorageUsage Music
        {
            get { return m_Music; }
        }

        public IStorageUsage Photos
        {
            get { return m_Photos; }
        }

        public IStorageUsage Videos
        {
            get { return m_Videos; }
        }

        public event EventHandler Changed;

        /// <summary>
        /// Constant: this object always reports Synced, and LoadState below always reports Loaded,
        /// whatever the device holds.
        /// </summary>
        public SyncState SyncState
        {
            get { return SyncState.Synced; }
        }

        public LoadState LoadState
        {
            get { return LoadState.Loaded; }
        }

        /// <summary>
        /// Post-increment: each read returns the current value and then raises it, so three reads
        /// in a row yield 0, 1 and 2. Reading it from a debugger or a log also shifts later
        /// results.
        /// </summary>
        public int SyncVersion
        {
            get { return m_SyncVersion++; }
        }
    }

    /// <summary>
    /// Byte counts for one content category. Free is derived only inside Update, so assigning
    /// Capacity or Used directly leaves Free unchanged.
    /// </summary>
    public class StorageUsage : IStorageUsage
    {
        private long m_Capacity;

        private long m_Used;

        private long m_Free;

        private ContentCategory m_Category;

        private string m_Name = string.Empty;

        public StorageUsage(ContentCategory category, string name)
        {
            m_Category = category;
            m_Name = name;
        }

        /// <summary>
        /// Clamps negative sizes to zero before deriving Free. Capacity 100 and used 30 give free
        /// 70. Capacity -5 and used 10 give capacity 0, used 10 and free -10, because Used is not
        /// capped at Capacity.
        /// </summary>
        public void Update(ContentCategory category, long capacity, long used, string name)
        {
            m_Category = category;
            m_Capacity = Math.Max(0L, capacity);
            m_Used = Math.Max(0L, used);
            m_Free = m_Capacity - m_Used;
            m_Name = name;
        }

        public long Capacity
        {
            get { return m_Capacity; }
            set { m_Capacity = value; }
        }

        public long Used
        {
            get { return m_Used; }
            set { m_Used = value; }
        }

        public long Free
        {
            get { return m_Free; }
            set { m_Free = value; }
        }

        public ContentCategory Category
        {
            get { return m_Category; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
    }

    /// <summary>
    /// Forwarders to AppleTime. The Apple pair and the Mac pair are separate conversions, so a
    /// double produced by ToMac goes back through FromMac, and one from ToApple through FromApple.
    /// </summary>
    internal static class DateTimeConverter
    {
        public static DateTime FromApple(double AppleDateTime)
        {
            return AppleTime.FromAppleTime(AppleDateTime);
        }

        public static double ToApple(DateTime DotNetDateTime)
        {
            return AppleTime.ToAppleTime(DotNetDateTime);
        }

        public static DateTime FromMac(double AppleDateTime)
        {
            return AppleTime.FromMacTime(AppleDateTime);
        }

        public static double ToMac(DateTime DotNetDateTime)
        {
            return AppleTime.ToMacTime(DotNetDateTime);
        }
    }

    internal static class DataHelper
    {
        /// <summary>
        /// Returns true only when the path is non-empty and contains the literal ":://". Null or
        /// empty input gives false without searching.
        /// </summary>
        public static bool IsDotMacUri(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (path.Contains(@":://"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the cell only when it holds a byte array; DBNull or any other type gives null.
        /// In this and the other getters, an unknown column name makes the DataRow indexer throw
        /// before any handling here.
        /// </summary>
        public static byte[] GetBytes(DataRow dataRow, string columnName)
        {
            byte[] bytes = null;

            object value = dataRow[columnName];
            if (value as byte[] != null)
            {
                bytes = (byte[])value;
            }
            return bytes;
        }

        /// <summary>
        /// int.MinValue marks both DBNull and a failed conversion, and the failure is also logged,
        /// so 0 stays a real value and callers must test for the sentinel. A cell of "42" gives 42,
        /// while "abc" makes Convert.ToInt32 throw, which is logged and gives int.MinValue.
        /// </summary>
        public static int GetInt(DataRow dataRow, string columnName)
        {
            int returnValue = 0;
            object ColumnValue = dataRow[columnName];
            if (ColumnValue as DBNull == null)
            {
                try
                {
                    returnValue = Convert.ToInt32(ColumnValue);
                }
                catch (Exception ex)
                {
                    WPFDebugger.Debugger.Output(string.Format("Failed to GetInt for {0}. The value was {1}. The error was: {2}", columnName, ColumnValue.ToString(), ex.Message), WPFDebugger.MessageType.Error);
                    returnValue = int.MinValue;
                }
            }
            else
            {
                returnValue = int.MinValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Follows the same scheme as GetInt, with long.MinValue as the sentinel for DBNull or a
        /// failed conversion, such as a string that is not a number or a value beyond the Int64
        /// range.
        /// </summary>
        public static long GetLong(DataRow dataRow, string columnName)
        {
            long returnValue = 0;
            object ColumnValue = dataRow[columnName];
            if (ColumnValue as DBNull == null)
            {
                try
                {
                    returnValue = Convert.ToInt64(ColumnValue);
                }
                catch (Exception ex)
                {
                    WPFDebugger.Debugger.Output(string.Format("Failed to GetLong for {0}. The value was {1}. The error was: {2}", columnName, ColumnValue.ToString(), ex.Message), WPFDebugger.MessageType.Error);
                    returnValue = long.MinValue;
                }
            }
            else
            {
                returnValue = long.MinValue;
            }
            return returnValue;
        }
        /// <summary>
        /// DBNull and failed conversions both return false, so a false result cannot be told apart
        /// from a stored false. Convert.ToBoolean takes numbers, where non-zero is true, and the
        /// strings "True" and "False" in any case.
        /// </summary>
        public static bool GetBool(DataRow dataRow, string columnName)
        {
            bool returnValue = false;
            object ColumnValue = dataRow[columnName];
            if (ColumnValue as DBNull == null)
            {
                try
                {
                    returnValue = Convert.ToBoolean(ColumnValue);
                }
                catch (Exception ex)
                {
                    WPFDebugger.Debugger.Output(string.Format("Failed to GetBool for {0}. The value was {1}. The error was: {2}", columnName, ColumnValue.ToString(), ex.Message), WPFDebugger.MessageType.Error);
                    returnValue = false;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// DBNull maps to string.Empty rather than null, so callers always get a non-null string
        /// from a cell that exists.
        /// </summary>
        public static string GetString(DataRow dataRow, string columnName)
        {
            string returnValue = string.Empty;
            object ColumnValue = dataRow[columnName];
            if (ColumnValue as DBNull == null)
            {
                try
                {
                    returnValue = Convert.ToString(ColumnValue);
                }
                catch (Exception ex)
                {
                    WPFDebugger.Debugger.Output(string.Format("Failed to GetString for {0}. The value was {1}. The error was: {2}", columnName, ColumnValue.ToString(), ex.Message), WPFDebugger.MessageType.Error);
                    returnValue = string.Empty;
                }
            }
            return returnValue;
        }
    }

    /// <summary>
    /// Read-only device core that rebuilds its video playlist from the on-device iTunes database
    /// each time UpdateDevice runs. Its other members report fixed video capabilities.
    /// </summary>
    internal class ItunesDeviceCore : Device, IMediaDevice, ISynchronizeDevice, IOwnedBy, ISyncInitialized, IAsynchronousLoad, ISyncState, IVideoDevice
    {
        /// <summary>
        /// Lower-case extensions without the dot, matched against the extension normalised in
        /// UpdateDevice. VideoFileFormatWhitelist hands out this same shared array instance, not a
        /// copy.
        /// </summary>
        internal static string[] VideoWhitelist = new string[5] { "m4v", "mp4", "mov", "avi", "mpg" };

        private ItunesDevice m_Device;

        private ItunesMediaCollection m_MediaCollection;

        #region Construction

        /// <summary>
        /// The collection receives this core and passes it to every playlist it creates, which is
        /// how each media item later finds its device.
        /// </summary>
        public ItunesDeviceCore(ItunesDevice owner)
        {
            m_Device = owner;
            m_MediaCollection = new ItunesMediaCollection(this);
        }

        #endregion

        #region IMediaDevice Members

        public virtual IMediaCollection Medias
        {
            get { return m_MediaCollection; }
        }

        /// <summary>
        /// Walks every playlist and sums its item count. After UpdateDevice rebuilds the
        /// collection, this is the number of media in its one RootVideos playlist.
        /// </summary>
        public virtual int MediaCount
        {
            get
            {
                int count = 0;
                foreach (PlaylistBase list in m_MediaCollection)
                {
                    ItunesPlaylist itemList = (ItunesPlaylist)list;
                    count += itemList.Items.Count;
                }
                return count;
            }
        }

        public ItunesDevice Device
        {
            get { return m_Device; }
        }

        /// <summary>
        /// Declared read-only: media here are read from the device's database, not written to it.
        /// </summary>
        public SyncCapability Capability
        {
            get { return SyncCapability.ReadOnly; }
        }
        #endregion

        #region IDevice Properties

        public string[] VideoFileFormatWhitelist
        {
            get
            {
                return VideoWhitelist;
            }
        }

        /// <summary>
        /// Derives the limit from the device's screen size, using the iPod product family and the
        /// movie media type.
        /// </summary>
        public VideoSize MaxVideoResolution
        {
            get
            {
                return VideoInformation.GetDefaultVideoSize(Device.Display.ScreenSize, MediaType.Movie, ProductFamily.iPod);
            }
        }

        public MediaSupport VideoSupport
        {
            get
            {
                return MediaSupport.Supported;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the media list from scratch. Clearing first means a missing database leaves an
        /// empty collection, and that early return keeps SyncState as it was. Any exception while
        /// reading or building sets SyncState to Error, and both paths return true.
        /// </summary>
        protected override bool UpdateDevice(MoveObject O, object State)
        {
            m_MediaCollection.Clear();
            string iTunesDBFile = Device.DeviceInformation.ItunesDb;
            if (!System.IO.File.Exists(iTunesDBFile))
                return true;

            System.IO.Stream iTunesDBStream = null;
            try
            {
                // Opened read-only with FileShare.None, so no other open of the file succeeds
                // while it is parsed. If the file is already held elsewhere, this throws and ends
                // in the Error state. The stream is disposed right after parsing so the lock is
                // not held while playlists are built.
                iTunesDBStream = System.IO.File.Open(iTunesDBFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                iTunesDBStream.Position = 0;
                iTunesDbItunesLibrary iTunesDB = iTunesDbItunesLibrary.FromStream(iTunesDBStream, string.Empty);
                iTunesDBStream.Dispose();
                iTunesDBStream = null;

                //Create the Video-only playlist
                ItunesPlaylist allPlaylist = (ItunesPlaylist)m_MediaCollection.AddPlaylist(Device.DeviceInformation.Name, PlaylistCategory.RootVideos);
                // AddPlaylist does not store its name argument, so this localized title is the
                // only label the playlist carries.
                allPlaylist.Title = Localizer.GetLocalized(LocalizedStrings.AllVideos);

                // Copies the static whitelist into a List to use Contains. This local shadows the
                // static field of the same name for the rest of the method.
                List<string> VideoWhitelist = new List<string>(ItunesDeviceCore.VideoWhitelist);
                //Add the media
                if (iTunesDB.Items != null)
                {
                    if (iTunesDB.Items.Count > 0)
                    {
                        foreach (ItunesLibraryItem item in iTunesDB.Items)
                        {
                            // Entries whose file is missing from disk are left out, as are entries
                            // with a null or empty FileName, which File.Exists reports as false.
                            if (!System.IO.File.Exists(item.FileName))
                                continue;

                            // Normalises the extension: "C:\\v\\Clip.MP4" gives ".MP4", then
                            // "MP4", then "mp4", which matches the whitelist. A file with no
                            // extension gives an empty string and is skipped.
                            string ext = System.IO.Path.GetExtension(item.FileName).Replace(".", string.Empty).ToLower();
                            if (VideoWhitelist.Contains(ext))
                            {
                                if (item.Kind == 1)
                                    continue;
                                ItunesMedia media = new ItunesMedia(allPlaylist, item);

                                allPlaylist.Items.Add(media);
                            }
                        }
                    }
                }
                // Reached only when every entry was processed without an exception. A failure
                // midway keeps the items already added in the playlist and sets Error instead.
                this.SyncState = SyncState.Synced;
            }
            catch
            {
                this.SyncState = SyncState.Error;
            }
            return true;
        }
    }

    /// <summary>
    /// Holds the device's playlists and numbers new ones from a counter that Clear does not reset.
    /// Ids therefore keep rising across rebuilds: the first UpdateDevice gives its playlist id 1,
    /// and the next gives id 2.
    /// </summary>
    internal class ItunesMediaCollection : DataItemList<ItunesPlaylist, PlaylistBase>, IMediaCollection, IDataItemCollection
    {
        private ItunesDeviceCore m_Device;
        /// <summary>
        /// Last id handed out; zero until the first AddPlaylist.
        /// </summary>
        private long m_PlaylistIds;

        public ItunesMediaCollection(ItunesDeviceCore Device)
        {
            m_Device = Device;
        }

        /// <summary>
        /// Pre-increments the counter, so ids start at 1 and are never reused within this
        /// collection.
        /// </summary>
        public PlaylistBase AddPlaylist(string Name, PlaylistCategory Category)
        {
            ItunesPlaylist list = new ItunesPlaylist(m_Device, ++m_PlaylistIds, Category);
            Add(list);
            return list;
        }

        /// <summary>
        /// Returns the first playlist whose INamedItem.Name equals the argument under a
        /// case-insensitive, current-culture comparison, or null when none matches.
        /// </summary>
        public PlaylistBase GetPlaylist(string Name)
        {
            foreach (PlaylistBase list in this)
            {
                if (string.Equals(((INamedItem)list).Name, Name, StringComparison.CurrentCultureIgnoreCase))
                    return list;
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first playlist with the given category, or null when
        /// there is none.
        /// </summary>
        public ItunesPlaylist GetPlaylist(PlaylistCategory PlaylistType)
        {
            ItunesPlaylist list = null;
            foreach (ItunesPlaylist temp in this)
            {
                if (temp.Category == PlaylistType)
                {
                    list = temp;
                    break;
                }
            }
            return list;
        }

        public PlaylistBase DefaultPlaylist
        {
            get
            {
                return null;
            }
        }

        #region IDataItemList Members

        /// <summary>
        /// These explicit interface members forward to the base list, so callers holding an
        /// IMediaCollection reach the same storage as the typed list.
        /// </summary>
        void IMediaCollection.Clear()
        {
            base.Clear();
        }

        bool IMediaCollection.Remove(PlaylistBase Data)
        {
            return base.Remove(Data);
        }

        void IMediaCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        PlaylistBase IMediaCollection.this[int index]
        {
            get
            {
                return base[index];
            }
        }
        #endregion
    }

    /// <summary>
    /// A playlist record whose id is set from its ItemData. It owns its ItunesMediaList and passes
    /// itself to that list, and each ItunesMedia reaches the device core through ItunesDevice.
    /// </summary>
    internal class ItunesPlaylist : DataItemBase<ItunesPlaylist.ItemData>, PlaylistBase, INamedItem, IPlaylist, ITitledItem, ISyncableItem, IIdentifiable, ICopyableItem, IAcceptsChanges
    {
        private ItunesDeviceCore m_Device;

        private ItunesMediaList m_Items;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlaylistCategory m_Category;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_Title;

        public ItunesPlaylist(ItunesDeviceCore Device, long specialItemID, PlaylistCategory category)
        {
            m_Device = Device;
            m_Items = new ItunesMediaList(this);
            Data.Id = specialItemID;
            this.Category = category;
        }

        /// <summary>
        /// Wraps an existing ItemData; unlike the constructor above, it leaves Category at the
        /// enum's default value.
        /// </summary>
        public ItunesPlaylist(ItunesDeviceCore core, ItemData itemData)
        {
            m_Device = core;
            m_Items = new ItunesMediaList(this);
            Data = itemData;
        }

        /// <summary>
        /// Commits the playlist's own record first and then its media list, so one call accepts the
        /// whole playlist.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();
            m_Items.AcceptChanges();
        }

        public ItunesDeviceCore ItunesDevice
        {
            get { return m_Device; }
        }

        /// <summary>
        /// PlaylistBase callers get the list as IMediaList, while the public Items property exposes
        /// the typed ItunesMediaList that MediaCount and UpdateDevice use.
        /// </summary>
        IMediaList PlaylistBase.Items
        {
            get { return m_Items; }
        }

        public ItunesMediaList Items
        {
            get { return m_Items; }
        }

        public object IdAsObject
        {
            get { return Data.Id; }
        }

        public AsyncCopyResult BeginCopyToDevice(SyncStorage IPod, Size ScreenSize, SyncCompletedHandler SyncCompleted, object State)
        {
            return null;
        }

        public PlaylistCategory Category
        {
            get { return m_Category; }
            set { m_Category = value; }
        }

        public PlaylistKind Kind
        {
            get { return PlaylistKind.Standard; }
        }

        /// <summary>
        /// Always null; the display text for this playlist lives in Title.
        /// </summary>
        public string Name
        {
            get
            {
                return null;
            }
        }

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }

        internal class ItemData : DataRecord
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private long m_Id;

            public long Id
            {
                get { return m_Id; }
                set { m_Id = value; }
            }
        }
    }

    /// <summary>
    /// Typed media list owned by one playlist. Its explicit IMediaList members forward to the base
    /// list.
    /// </summary>
    internal class ItunesMediaList : DataItemList<ItunesMedia, Media>, IMediaList, IDataItemCollection
    {
        private ItunesPlaylist m_Playlist;

        public ItunesMediaList(ItunesPlaylist playlist)
        {
            m_Playlist = playlist;
        }

        void IMediaList.Clear()
        {
            base.Clear();
        }

        bool IMediaList.Remove(Media Data)
        {
            return base.Remove(Data);
        }

        void IMediaList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        Media IMediaList.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }

    /// <summary>
    /// One video entry, built either from a library item inside a playlist or from a bare file
    /// path. All values live in MediaData, and device access goes through the owning playlist.
    /// </summary>
    internal class ItunesMedia : DataItemBase<ItunesMedia.MediaData>, Media, IVideoMedia, IEpisodeMedia, IFileMedia, IPlaybackMedia, ITitledItem, ISyncableItem, IDatedMedia, ICopyableItem, IAcceptsChanges, ITypedMedia, ICategorizedMedia, IIdentifiable, IOwnedMedia
    {
        private ItunesPlaylist m_Playlist = null;

        private MediaSettableProperties m_SettableProperties;

        private MediaOwner m_Owner;

        /// <summary>
        /// The library path: the playlist link gives ItunesDevice a value, and every field comes
        /// from the library item through MediaData.
        /// </summary>
        public ItunesMedia(ItunesPlaylist Playlist, ItunesLibraryItem libItem)
        {
            m_Playlist = Playlist;
            Data = new MediaData(libItem);
        }

        /// <summary>
        /// "D:\\v\\Trip.mov" gives Title "Trip", FileName "Trip.mov" and FileExtension ".mov",
        /// keeping the dot, unlike library items. Path is not set and there is no playlist, so Path
        /// must be assigned before OpenCopyStream, and ItunesDevice is null for such an item.
        /// </summary>
        public ItunesMedia(string fullPath, MediaCategoryType type)
        {
            Data = new MediaData();
            Data.Title = System.IO.Path.GetFileNameWithoutExtension(fullPath);
            Data.FileName = System.IO.Path.GetFileName(fullPath);
            Data.FileExtension = System.IO.Path.GetExtension(fullPath);
            Data.MediaCategory = type;

            m_SettableProperties = MediaSettableProperties.Title;
        }

        public void SetId(long id)
        {
            Data.Id = id;
        }

        public AsyncCopyResult BeginMove(MovePath IPod, SyncCompletedHandler SyncCompleted, object State)
        {
            return null;
        }

        public AsyncCopyResult BeginCopyToDevice(SyncStorage IPod, Size ScreenSize, SyncCompletedHandler SyncCompleted, object State)
        {
            return null;
        }

        public AsyncCopyResult BeginSync(MovePath IPod, SyncCompletedHandler SyncCompleted, object State)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hands the copy to the device IO layer with this item's Path. It needs an owning
        /// playlist, because ItunesDevice is null otherwise.
        /// </summary>
        public AsyncCopyResult BeginCopyFile(SyncStorage IPod, SyncCompletedHandler SyncCompleted, object State)
        {
            return ItunesDevice.Device.IOS.CreateFile(this.Path, IPod, SyncCompleted, State);
        }

        /// <summary>
        /// Opens Path for reading with File.Open's default of no sharing. The storage and options
        /// arguments are not used, and the caller owns the returned stream and must dispose it.
        /// </summary>
        public System.IO.Stream OpenCopyStream(ExportMedia Storage, System.IO.FileOptions options)
        {
            return System.IO.File.Open(Path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        }

        /// <summary>
        /// Null when the item has no playlist, as for items made by the path constructor.
        /// </summary>
        public ItunesDeviceCore ItunesDevice
        {
            get
            {
                if (m_Playlist != null)
                    return m_Playlist.ItunesDevice;
                return null;
            }
        }

        public double PlayedPercentage
        {
            get { return Data.Percentage; }
        }

        public string Description
        {
            get { return Data.Description; }
        }

        public string VideoDescription
        {
            get { return Data.ShortDescription; }
            set { Data.ShortDescription = value; }
        }

        public string LongVideoDescription
        {
            get { return Data.LongDescription; }
            set { Data.LongDescription = value; }
        }

        public string VideoCreationDate
        {
            get { return Data.CreationDate; }
            set { Data.CreationDate = value; }
        }

        public int EpisodeNumber
        {
            get { return Data.EpisodeNumber; }
            set { Data.EpisodeNumber = value; }
        }

        public string Title
        {
            get { return Data.Title; }
            set { Data.Title = value; }
        }

        public string FileName
        {
            get { return Data.FileName; }
        }

        public string Path
        {
            get { return Data.Path; }
            set { Data.Path = value; }
        }

        public string FileExtension
        {
            get { return Data.FileExtension; }
        }

        public long FileSize
        {
            get { return Data.FileSize; }
        }

        public DateTime FileDateCreated
        {
            get { return Data.DateCreated; }
        }

        public DateTime FileDateModified
        {
            get { return Data.DateModified; }
        }

        public ContentCategory ContentCategory
        {
            get { return Data.ContentCategory; }
        }

        public MediaType MediaType
        {
            get { return Data.MediaType; }
        }

        public MediaSettableProperties SettableProperties
        {
            get { return m_SettableProperties; }
        }

        public MediaCategoryType MediaCategory
        {
            get { return Data.MediaCategory; }
        }

        public long IdAsLong
        {
            get { return Data.Id; }
        }

        object IIdentifiable.IdAsObject
        {
            get { return Data.Id; }
        }

        /// <summary>
        /// Reads through Owner, which only internal code assigns; before that assignment this
        /// throws NullReferenceException.
        /// </summary>
        public ITunesDB ParentDevice
        {
            get { return m_Owner.ParentDevice; }
        }

        public MediaOwner Owner
        {
            get { return m_Owner; }
            internal set { m_Owner = value; }
        }

        /// <summary>
        /// Plain field bag behind ItunesMedia. Both constructors apply the same defaults, so a
        /// library item is always typed as a home video in the Other content category, whatever the
        /// item itself is.
        /// </summary>
        internal class MediaData : DataRecord
        {
            public Size Dimensions;

            public long Id;

            public string Title;

            public string FileName;

            public string FileExtension;

            public string Path;

            public double Percentage;

            public long FileSize;

            public string Description;

            public ContentCategory ContentCategory;

            public MediaType MediaType;

            public MediaCategoryType MediaCategory;

            public DateTime DateCreated;

            public DateTime DateModified;

            public string LongDescription;

            public string ShortDescription;

            public string CreationDate;

            public int EpisodeNumber;

            private ItunesLibraryItem m_ItunesItem;

            public MediaData()
            {
                Size temp = new Size();
                Dimensions = temp;
                Description = string.Empty;
                ContentCategory = ContentCategory.Other;
                MediaType = MediaType.Video;
                MediaCategory = MediaCategoryType.HomeVideo;
            }

            public MediaData(ItunesLibraryItem itunesItem)
            {
                Size temp = new Size();
                Dimensions = temp;
                Description = string.Empty;
                ContentCategory = ContentCategory.Other;
                MediaType = MediaType.Video;
                MediaCategory = MediaCategoryType.HomeVideo;
                Id = itunesItem.UniqueID;
                Title = itunesItem.Title;
                Path = itunesItem.FileName;
                FileName = System.IO.Path.GetFileName(Path);
                string ext = System.IO.Path.GetExtension(Path);
                // Strips leading dots, so ".m4v" becomes "m4v", matching the dot-free form used by
                // the whitelist. A path without an extension yields an empty string.
                FileExtension = ext.TrimStart(@"..".ToCharArray());
                Percentage = itunesItem.BookmarkTime / 1000;
                FileSize = itunesItem.ItemSize;
                DateCreated = itunesItem.DateAdded;
                DateModified = itunesItem.DateModified;
                LongDescription = itunesItem.LongDescription;
                // The item's Description goes to ShortDescription, so the Description field keeps
                // its empty default for library items.
                ShortDescription = itunesItem.Description;
                CreationDate = itunesItem.CreationDate;
                EpisodeNumber = itunesItem.EpisodeNumber;
                // Keeps the source library item alongside the copied values.
                m_ItunesItem = itunesItem;
            }
        }
    }
}
