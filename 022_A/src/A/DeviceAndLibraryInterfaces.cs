/*
 * Contracts through which the program reaches a portable media device. IPortableDevice covers
 * connection and identity and hands out IDeviceFileSystem for path-based file access and
 * IMediaLibrary for the item and playlist database. Items and playlists are named by long ids.
 * Many calls report success through a bool return and return data through out parameters.
 * Long-running library calls take an IProgressReporter, which carries a progress value, a message,
 * a total and cancellation state together.
 */
using System;
using System.IO;
namespace A
{
    internal interface INameResolver
    {
        int Resolve(string name);
    }

    internal interface IProgressValue
    {
        void SetProgress(int value);

        int Progress { get; }
    }

    /// <summary>
    /// Because it inherits IProgressValue, any reporter also exposes SetProgress and Progress.
    /// IsCancelled sits beside Cancel, so a stop request is stored as state that an operation can
    /// read while it runs.
    /// </summary>
    internal interface IProgressReporter : IProgressValue
    {
        void Cancel();

        bool IsCancelled { get; }

        object State { get; }

        string Message { get; set; }

        int Total { get; set; }

        IHK Target { get; set; }
    }

    /// <summary>
    /// Load has two overloads, and only one of them takes a force flag. Both return bool and report
    /// through the given progress reporter.
    /// </summary>
    internal interface IDatabaseSession
    {
        bool Load(IProgressReporter progress);

        bool Load(bool force, IProgressReporter progress);

        void Save();

        void Close();

        bool IsLoaded { get; }

        void BeginUpdate();

        void EndUpdate();
    }

    /// <summary>
    /// Extends IDisposable, so callers must dispose a device when finished. The IntPtr given to
    /// Attach is a raw handle whose lifetime this interface does not manage.
    /// </summary>
    internal interface IPortableDevice : System.IDisposable
    {
        void Attach(IntPtr handle);

        bool Connect();

        bool Validate();

        void Disconnect();

        void Refresh();

        TQK GetService(string name);

        void Release();

        string Identifier { get; }

        string SerialNumber { get; }

        string Name { get; set; }

        string ModelName { get; }

        string ProductType { get; }

        string ModelNumber { get; }

        int Family { get; }

        int Revision { get; }

        string FirmwareBuild { get; }

        /// <summary>
        /// FirmwareVersion is a System.Version, held separately from the FirmwareBuild string.
        /// </summary>
        Version FirmwareVersion { get; }

        bool IsReady { get; }

        string MountPoint { get; }

        string DeviceClass { get; }

        string ColorName { get; }

        IDeviceFileSystem FileSystem { get; }

        IMediaLibrary Library { get; }

        TQK Services { get; }

        /// <summary>
        /// DeviceFeatures has power-of-two members but no [Flags] attribute, so a combined value
        /// such as Music | Photo (5) prints as a number rather than as names.
        /// </summary>
        DeviceFeatures Features { get; }
    }

    /// <summary>
    /// Also IDisposable. The four-argument Open takes an offset and a length and so works on part
    /// of a file. TryGetInfo takes its out parameter before the path, so arguments must be passed
    /// in that order.
    /// </summary>
    internal interface IDeviceFileSystem : System.IDisposable
    {
        bool TryGetInfo(out KMG info, string path);

        Stream Open(string path, FileOpenMode mode);

        Stream Open(string path, FileOpenMode mode, long offset, long length);

        Stream OpenRead(string path);

        string[] GetFiles(string path);

        string[] GetDirectories(string path);

        /// <summary>
        /// options is a ListOptions bit set. For example, Files | Recursive gives 129, and adding
        /// FullPath (256) gives 385.
        /// </summary>
        string[] GetFiles(string path, ListOptions options);

        string[] GetEntries(string path);

        bool FileExists(string path);

        bool DirectoryExists(string path);

        bool CreateDirectory(string path);

        bool DeleteFile(string path);

        bool DeleteDirectory(string path);

        bool Rename(string sourcePath, string targetPath);
    }

    internal interface ISortable
    {
        string SortName { get; set; }
    }

    /// <summary>
    /// Every member is a getter, so this is a read-only view. Kind uses PlaylistKind numbers, for
    /// example 3 for Podcasts and 206 for Photos.
    /// </summary>
    internal interface IPlaylist
    {
        long Id { get; }

        string Name { get; }

        string Description { get; }

        DateTime CreatedDate { get; }

        DateTime ModifiedDate { get; }

        byte[] RawData { get; }

        bool IsMaster { get; }

        bool IsSmart { get; }

        bool IsPodcast { get; }

        int PlayOrder { get; }

        bool Shuffled { get; }

        bool ShuffleItems { get; }

        PlaylistKind Kind { get; }

        long ParentId { get; }
    }

    /// <summary>
    /// Inheriting IDatabaseSession means an implementation also supplies Load, Save, Close,
    /// IsLoaded and BeginUpdate/EndUpdate, and it must be disposed.
    /// </summary>
    internal interface IMediaLibrary : IDatabaseSession, System.IDisposable
    {
        /// <summary>
        /// ContentTypes is a [Flags] enum, so a query can span several kinds. For example, Music |
        /// Podcast is 5.
        /// </summary>
        bool GetItemCount(out int count, ContentTypes types);

        bool GetTotalSize(out long size, ContentTypes types, IProgressReporter progress);

        bool RemoveItems(ContentTypes types, IProgressReporter progress);

        SMG[] GetItems(ContentTypes types);

        /// <summary>
        /// This overload filters by ItemCategory, a separate enum without [Flags]. Its values match
        /// the first four ContentTypes bits: Audio 1, Video 2, Podcast 4, Audiobook 8.
        /// </summary>
        SMG[] GetItems(ItemCategory category);

        SMG GetItem(long id);

        bool RemoveItem(SMG item, IProgressReporter progress);

        bool RemoveItem(long id, IProgressReporter progress);

        /// <summary>
        /// The first overload also takes a field number and a value. The second takes only the data
        /// target.
        /// </summary>
        bool UpdateItem(long id, IDataTarget info, int field, int value, IProgressReporter progress);

        bool UpdateItem(long id, IDataTarget info, IProgressReporter progress);

        bool GetUsedSpace(out long size, ContentTypes types);

        bool AddItem(long id, string sourcePath, string targetPath, string title, IDataSource info, ContentTypes types, IProgressReporter progress);

        /// <summary>
        /// The converted item comes back under a new id through newId, and the bool reports whether
        /// the call succeeded.
        /// </summary>
        bool ConvertItem(long id, ContentTypes types, out long newId);

        IPlaylist[] GetPlaylists();

        IPlaylist GetPlaylist(long id);

        long[] GetPlaylistItemIds(long id, ContentTypes types);

        bool GetMasterPlaylistId(out long id);

        /// <summary>
        /// The new playlist is returned through the out parameter under parentId, and the bool
        /// carries success.
        /// </summary>
        bool CreatePlaylist(long parentId, string name, out IPlaylist playlist, IProgressReporter progress);

        bool GetParentPlaylistId(long id, out long parentId);

        bool DeletePlaylist(long id, IProgressReporter progress);

        bool RenamePlaylist(long id, string name, IProgressReporter progress);

        bool AddToPlaylist(long playlistId, long itemId, IProgressReporter progress);

        bool RemoveFromPlaylist(long playlistId, long itemId, IProgressReporter progress);

        bool IsModified();

        bool Flush();

        ContentTypes GetSupportedTypes();

        DHK ArtworkStore { get; }

        AHK PhotoStore { get; }
    }

    internal interface ISyncSource
    {
        /// <summary>
        /// The handler type comes from the ZALRELIN.Device namespace. The call returns an
        /// IDeviceTask to the caller.
        /// </summary>
        IDeviceTask StartSync(ZALRELIN.Device.SyncCompletedHandler completed);

        CMG SyncInfo { get; }
    }
}
