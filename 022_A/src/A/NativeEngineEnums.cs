/*
 * Numeric codes used by the device interfaces and the native COM interfaces. FieldKind,
 * DatabaseFormat, AccessMode and DeviceGeneration appear as COM method parameters. There they
 * cross as their underlying int values, so the native side receives the numbers, not the names.
 * Changing a value changes what is sent.
 */
using System;
namespace A
{
    internal enum FieldKind
    {
        Standard = 1,
        Extended = 6
    }

    /// <summary>
    /// Passed to INativeLibrary.OpenWithFormat and Configure, so native code receives 1 or 1000.
    /// </summary>
    internal enum DatabaseFormat
    {
        Standard = 1,
        Extended = 1000
    }

    internal enum DeviceGeneration
    {
        Unknown = 0,
        Generation1 = 1,
        Generation2 = 2,
        Generation3 = 3,
        Generation4 = 4,
        Generation5 = 5,
        Generation6 = 6,
        Generation7 = 7,
        Generation8 = 8,
        Generation9 = 9,
        Generation10 = 10
    }

    /// <summary>
    /// The values are powers of two, but there is no [Flags] attribute, so ToString does not name
    /// combined values.
    /// </summary>
    internal enum DeviceFeatures
    {
        Music = 1,
        Video = 2,
        Photo = 4
    }

    /// <summary>
    /// A bit set. Each option owns one bit, so options combine with |. For example, Directories |
    /// Hidden | FullPath is 266.
    /// </summary>
    [Flags]
    internal enum ListOptions
    {
        Files = 1,
        Directories = 2,
        Links = 4,
        Hidden = 8,
        System = 16,
        ReadOnly = 32,
        Archive = 64,
        Recursive = 128,
        FullPath = 256
    }

    /// <summary>
    /// FileOpenMode and AccessMode share names, but Create is 5 here and 3 in AccessMode.
    /// Converting between the two by cast maps Create wrongly.
    /// </summary>
    internal enum FileOpenMode
    {
        Read = 0,
        Write = 1,
        ReadWrite = 2,
        Append = 3,
        Create = 5
    }

    /// <summary>
    /// Sent to INativeLibrary.OpenFile as a plain int.
    /// </summary>
    internal enum AccessMode
    {
        Read = 0,
        Write = 1,
        ReadWrite = 2,
        Create = 3
    }

    [Flags]
    internal enum ContentTypes
    {
        None = 0,
        /// <summary>
        /// All is 511, the union of Music (1) through VoiceMemo (256). ITunesU (512) is not part of
        /// it.
        /// </summary>
        All = 511,
        Music = 1,
        Video = 2,
        Podcast = 4,
        Audiobook = 8,
        MusicVideo = 16,
        TvShow = 32,
        Movie = 64,
        Ringtone = 128,
        VoiceMemo = 256,
        ITunesU = 512
    }

    internal enum FileTypeCode
    {
        Mp3 = 1297101600,
        Mp4 = 1297101856
    }

    internal enum ItemCategory
    {
        None = 0,
        Audio = 1,
        Video = 2,
        Podcast = 4,
        Audiobook = 8
    }

    /// <summary>
    /// Not [Flags], but some members are sums of others. VideoPodcast 6 is Podcast 4 plus Video 2,
    /// and ITunesUVideo 2097154 is ITunesU 2097152 plus Video 2.
    /// </summary>
    internal enum MediaType
    {
        AudioVideo = 0,
        Audio = 1,
        Video = 2,
        Podcast = 4,
        VideoPodcast = 6,
        Audiobook = 8,
        MusicVideo = 32,
        TvShow = 64,
        Ringtone = 1024,
        ITunesU = 2097152,
        ITunesUVideo = 2097154
    }

    /// <summary>
    /// The values are not contiguous and are not declared in numeric order (Books 203 comes before
    /// Videos 201). Do not iterate over a numeric range.
    /// </summary>
    internal enum PlaylistKind
    {
        Standard = 0,
        Purchased = 2,
        Podcasts = 3,
        Audiobooks = 4,
        Movies = 5,
        TvShows = 6,
        MusicVideos = 7,
        VoiceMemos = 11,
        Genius = 26,
        ITunesU = 34,
        Ringtones = 204,
        Books = 203,
        Videos = 201,
        Photos = 206
    }

    internal enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }

    internal enum TransferState
    {
        None = 0,
        Pending = 1,
        Copying = 2,
        Converting = 3,
        Writing = 4,
        Completed = 5,
        Failed = 6,
        Cancelled = 7
    }

    internal enum OperationMode
    {
        Normal = 0,
        Safe = 1
    }
}
