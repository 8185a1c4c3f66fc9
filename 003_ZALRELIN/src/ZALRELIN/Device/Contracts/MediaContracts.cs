/*
 * Declares media contracts: storage locations, file attributes, photo sizes and states, playlist
 * flags, and interfaces for files, music, photos, albums, playlists, folders, ringtones, and
 * channels with their episodes. File-like items build on IDeviceFile, which joins metadata,
 * streams, thumbnails and content import or export. More specific kinds such as playable media and
 * photos layer on top of it. Links between media and folders or playlists are entry objects that
 * hold a container or media key next to the resolved objects. The collections derive from
 * non-generic ICollection, and most return bool from Remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Contracts
{
    public enum StorageLocation : int
    {
        Unknown = 0,
        Memory = 1,
        SDCard = 2,
        BuiltinCard = 3,
        Local = 4,
        Cloud = 5,
    }

    /// <summary>
    /// Members are declared out of numeric order. Protected at 391 is not a single bit but ReadOnly
    /// | Hidden | System | Normal | Temporary (1 + 2 + 4 + 128 + 256), so HasFlag(Protected) is
    /// true only when all five are set.
    /// </summary>
    [Flags]
    public enum FileAttributeFlags : int
    {
        None = 0,
        ReadOnly = 1,
        Hidden = 2,
        System = 4,
        Normal = 128,
        Temporary = 256,
        Protected = 391,
        Encrypted = 512,
        Link = 1024,
        Volume = 8,
        Directory = 16,
        Archive = 32,
        Device = 64,
    }

    /// <summary>
    /// Original is 0, so a default PhotoSize selects Original.
    /// </summary>
    public enum PhotoSize : int
    {
        Original = 0,
        Large = 1,
        Medium = 2,
        Thumbnail = 3,
    }

    /// <summary>
    /// An adjusted favourite photo that keeps its original carries Original | Adjusted | Favorite,
    /// which is 11.
    /// </summary>
    [Flags]
    public enum PhotoState : int
    {
        None = 0,
        Original = 1,
        Adjusted = 2,
        Thumbnail = 4,
        Favorite = 8,
        Hidden = 16,
        Live = 32,
    }

    /// <summary>
    /// A hidden smart playlist carries Hidden | Smart, which is 6.
    /// </summary>
    [Flags]
    public enum PlaylistFlags : int
    {
        None = 0,
        Folder = 1,
        Hidden = 2,
        Smart = 4,
        Genius = 8,
        Shuffled = 16,
        ShuffleItems = 32,
        Reversed = 64,
        Master = 128,
    }

    public interface IMediaFileInfo : INamedItem, ITimestampedItem, IItemBase
    {
        MediaType Type { get; }
        long Size { get; }
    }

    public interface IThumbnailSource
    {
        IDeviceTask GetThumbnail(IDataTarget target, Size size, SyncCompletedHandler callback, object state);
        IDeviceTask SetThumbnail(IDataSource source, SyncCompletedHandler callback, object state);
    }

    /// <summary>
    /// The base for file-like items. Beyond metadata, it gives stream access through OpenStream and
    /// moves content through Export to an IDataTarget and Import from an IDataSource.
    /// </summary>
    public interface IDeviceFile : IMediaFileInfo, IDeviceItem, IPropertyHolder, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        string Title { get; }
        string Path { get; }
        string Extension { get; }
        string MimeType { get; }
        StorageLocation Storage { get; }
        FileAttributeFlags Attributes { get; }
        Stream OpenStream(StreamMode mode, FileOptions options);
        IDeviceTask Export(IDataTarget target, SyncCompletedHandler callback, object state);
        IDeviceTask Import(IDataSource source, SyncCompletedHandler callback, object state);
    }

    public interface IMediaItem : IDeviceFile, IMediaFileInfo, IDeviceItem, IPropertyHolder, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        MediaCategoryType Category { get; }
    }

    public interface IMusicTags
    {
        string Artist { get; set; }
        string Album { get; set; }
        string Genre { get; set; }
        int TrackNumber { get; set; }
    }

    /// <summary>
    /// Adds IObjectIdentifiable, so Id is an object here rather than an int. Duration is a double.
    /// </summary>
    public interface IPlayableMedia : IMediaItem, IMusicTags, IObjectIdentifiable, IDeviceFile, IMediaFileInfo, IDeviceItem, IPropertyHolder, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        double Duration { get; }
    }

    public interface IVisualMedia : IMediaItem, IDeviceFile, IMediaFileInfo, IDeviceItem, IPropertyHolder, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        Size Dimensions { get; }
    }

    /// <summary>
    /// Id comes from IObjectIdentifiable as an object, as for playable media. Latitude and
    /// Longitude are plain doubles.
    /// </summary>
    public interface IPhoto : IVisualMedia, IDeviceItem, IObjectIdentifiable, IPropertyHolder, IMediaItem, IDeviceFile, IMediaFileInfo, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        PhotoOrientation Orientation { get; }
        double Latitude { get; }
        double Longitude { get; }
    }

    public interface ICategorized
    {
        MediaCategoryType Category { get; }
    }

    /// <summary>
    /// PhotoSize picks the variant that Export, OpenStream and GetSource act on. PhotoState
    /// supersedes the two obsolete booleans below.
    /// </summary>
    public interface IPhotoVariants
    {
        IDeviceTask Export(IVirtualFolder folder, SyncCompletedHandler callback, object state);
        IDeviceTask Export(IDataTarget target, PhotoSize size, SyncCompletedHandler callback, object state);
        Stream OpenStream(PhotoSize size, StreamMode mode, FileOptions options);
        IDataSource GetSource(PhotoSize size);
        string OriginalPath { get; }
        string AdjustedPath { get; }
        string ThumbnailPath { get; }
        PhotoState PhotoState { get; }
        [Obsolete("Use PhotoState instead")]
        bool IsAdjusted { get; }
        [Obsolete("Use PhotoState instead")]
        bool HasOriginal { get; }
    }

    public interface IFormatSupport
    {
        string[] SupportedExtensions { get; }
        IMediaFormat DefaultFormat { get; }
        IFormatOptions FormatOptions { get; }
    }

    /// <summary>
    /// Unlike the other collections here, Remove returns void, and Find takes a name.
    /// </summary>
    public interface IMediaGroupCollection : ICollection, IEnumerable
    {
        bool Contains(IMediaGroup group);
        void Clear();
        void Remove(IMediaGroup group);
        void RemoveAt(int index);
        IMediaGroup Find(string name);
        IMediaGroup this[int index] { get; }
    }

    public interface IMediaGroupProvider
    {
        IMediaGroupCollection Artists { get; }
        IMediaGroupCollection Albums { get; }
        IMediaGroupCollection Genres { get; }
    }

    public interface IPlaylistProvider
    {
        IPlaylistCollection Playlists { get; }
    }

    public interface IMediaModule : IDeviceModule, ILoadable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport, IEditable, IStateNotifier, ICommittable
    {
        IMediaItemCollection Items { get; }
        IMediaFolderCollection Folders { get; }
        /// <summary>
        /// Extensions and formats are looked up per MediaCategoryType, and GetFormat also takes a
        /// MediaType.
        /// </summary>
        string[] GetExtensions(MediaCategoryType category);
        IMediaFormat GetFormat(MediaType type, MediaCategoryType category);
    }

    /// <summary>
    /// Links one media item to one folder. FolderKey and MediaKey are read-only, while Folder,
    /// Media and Order can be set.
    /// </summary>
    public interface IFolderEntry : IObjectIdentifiable, IDeviceItem, IPropertyHolder
    {
        object FolderKey { get; }
        object MediaKey { get; }
        int Order { get; set; }
        IMediaItem Media { get; set; }
        IFolder Folder { get; set; }
    }

    public interface IFolderEntryCollection : ICollection, IEnumerable
    {
        IFolderEntry Add(object folderKey, object mediaKey);
        /// <summary>
        /// Entries can be looked up by media key, and ContainsMedia checks by the same key, next to
        /// Contains for an entry object.
        /// </summary>
        IFolderEntry FindByMedia(object mediaKey);
        bool Contains(IFolderEntry entry);
        void Clear();
        bool Remove(IFolderEntry entry);
        void RemoveAt(int index);
        bool ContainsMedia(object mediaKey);
        IFolderEntry this[int index] { get; }
    }

    public interface IRingtoneCollection : ICollection, ILoadable, ISortableCollection, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        IRingtone Add(string name, string path, string description, MediaType type);
        IRingtone Find(object key);
        void Clear();
        bool Remove(IRingtone ringtone);
        void RemoveAt(int index);
        IRingtone this[int index] { get; }
    }

    public interface IPlaylistCollection : ICollection, ILoadable, ISortableCollection, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        IPlaylist Add(string name);
        IPlaylist Find(object key);
        bool Contains(IPlaylist playlist);
        void Clear();
        bool Remove(IPlaylist playlist);
        void RemoveAt(int index);
        IPlaylist this[int index] { get; }
    }

    public interface IPlaylist : IContainer, ITimestampedItem, IObjectIdentifiable, IDeviceItem, IPropertyHolder, INamedItem, IItemBase
    {
        /// <summary>
        /// Type holds the PlaylistFlags bits and replaces the obsolete IsSmart. SmartInfo and
        /// SmartCriteria are raw byte arrays.
        /// </summary>
        PlaylistFlags Type { get; }
        object ParentKey { get; }
        int ItemCount { get; }
        byte[] SmartInfo { get; }
        byte[] SmartCriteria { get; }
        [Obsolete("Use Type instead.")]
        bool IsSmart { get; }
        IPlaylistEntryCollection Items { get; }
    }

    /// <summary>
    /// Position and Checked can be set and MediaKey is read-only. Media is typed as IPlayableMedia,
    /// so only playable items can be attached.
    /// </summary>
    public interface IPlaylistEntry : IObjectIdentifiable, IDeviceItem, IPropertyHolder
    {
        object MediaKey { get; }
        int Position { get; set; }
        bool Checked { get; set; }
        IPlayableMedia Media { get; set; }
    }

    public interface IPlaylistEntryCollection : ICollection, ISortableCollection, IEnumerable
    {
        IPlaylistEntry Add(object mediaKey);
        IPlaylistEntry FindByMedia(object mediaKey);
        bool Contains(IPlaylistEntry entry);
        void Clear();
        bool Remove(IPlaylistEntry entry);
        void RemoveAt(int index);
        bool ContainsMedia(object mediaKey);
        IPlaylistEntry this[int index] { get; }
    }

    public interface ICameraRollProvider
    {
        ICameraRoll CameraRoll { get; }
    }

    public interface IPhotoModule : IDeviceModule, ILoadable, ICameraRollProvider, IFormatSupport, IEditable, IStateNotifier, ICommittable
    {
        IPhotoAlbumCollection Albums { get; }
        int PhotoCount { get; }
    }

    /// <summary>
    /// Albums are created with a name and an AlbumKind and found by name. Default exposes one album
    /// through its own property.
    /// </summary>
    public interface IPhotoAlbumCollection : ICollection, ISortableCollection, IEnumerable
    {
        IPhotoAlbum Add(string name, AlbumKind kind);
        IPhotoAlbum Find(string name);
        IPhotoAlbum Default { get; }
        void Clear();
        bool Remove(IPhotoAlbum album);
        void RemoveAt(int index);
        IPhotoAlbum this[int index] { get; }
    }

    public interface IPhotoAlbum : IFolder, IPhotoContainer, IContainer, IObjectIdentifiable, IDeviceItem, IPropertyHolder, INamedItem, IItemBase, IThumbnailSource
    {
        IPhotoCollection Photos { get; }
    }

    public interface IPhotoCollection : ICollection, ISortableCollection, IEnumerable
    {
        /// <summary>
        /// The first overload takes only a path. The second also sets the media type and the
        /// created and modified times.
        /// </summary>
        IPhoto Add(string path);
        IPhoto Add(string path, MediaType type, DateTime created, DateTime modified);
        IPhoto Find(object key);
        void Clear();
        bool Remove(IPhoto photo);
        void RemoveAt(int index);
        IPhoto this[int index] { get; }
    }

    /// <summary>
    /// Channels hold episodes, and each episode points back to its channel through
    /// IMediaEpisode.Channel.
    /// </summary>
    public interface IChannelModule : IDeviceModule, IStateNotifier, IFormatSupport
    {
        IMediaChannelCollection Channels { get; }
    }

    public interface IMediaChannelCollection : ICollection, ISortableCollection, ILoadable, IEnumerable<IMediaChannel>, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        /// <summary>
        /// Channels are added with a title, author and url but found by title alone.
        /// </summary>
        IMediaChannel Add(string title, string author, string url);
        IMediaChannel Find(string title);
        bool Contains(IMediaChannel channel);
        void Clear();
        bool Remove(IMediaChannel channel);
        void RemoveAt(int index);
        IMediaChannel this[int index] { get; }
    }

    public interface IMediaChannel : IDeviceItem, IThumbnailSource
    {
        string Title { get; }
        string Author { get; }
        string Url { get; }
        string Description { get; }
        IMediaEpisodeCollection Episodes { get; }
    }

    /// <summary>
    /// Episodes are both added and found by path.
    /// </summary>
    public interface IMediaEpisodeCollection : ICollection, ISortableCollection, IEnumerable<IMediaEpisode>, IEnumerable
    {
        IMediaEpisode Add(string path);
        IMediaEpisode Find(string path);
        bool Contains(IMediaEpisode episode);
        void Clear();
        bool Remove(IMediaEpisode episode);
        void RemoveAt(int index);
        IMediaEpisode this[int index] { get; }
    }

    public interface IMediaEpisode : IDeviceFile, IMediaFileInfo, IDeviceItem, IPropertyHolder, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        IMediaChannel Channel { get; }
    }
}
