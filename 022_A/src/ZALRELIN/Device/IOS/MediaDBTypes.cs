using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Media categories of the player's track database, as flags: a set of categories is their
    /// bitwise OR. Each value is the bit of the database's media kind (TYPMediaKindEnumValue), so a
    /// track category can be tested against a kind with a bitwise AND.
    /// </summary>
    [Flags]
    internal enum MediaDBCategoryType
    {
        Music = 0x01,
        Movie = 0x02,
        Podcast = 0x04,
        Audiobook = 0x08,
        MusicVideo = 0x20,
        TVShow = 0x40,
        iTunesU = 0x200000,
        HomeVideos = 0x400000,
        All = Music | Movie | Podcast | Audiobook | MusicVideo | TVShow | iTunesU | HomeVideos,
    }

    /// <summary>
    /// Media kinds stored in a track record of the player's database. The video variant of a kind
    /// adds the Movie bit (2) to it, for example a video podcast is 4 + 2.
    /// </summary>
    internal enum TYPMediaKindEnumValue
    {
        TYPKindMusic = 0x01,
        TYPKindMovie = 0x02,
        TYPKindPodcast = 0x04,
        TYPKindVideoPodcast = 0x06,
        TYPKindAudiobook = 0x08,
        TYPKindMusicVideo = 0x20,
        TYPKindiTunesMusicVideo = 0x22,
        TYPKindTVShow = 0x40,
        TYPKindMovCiTunesTVShow = 0x42,
        TYPKindiTunesU = 0x200000,
        TYPKindiTunesUViedo = 0x200002,
    }

    /// <summary>
    /// Streams a media file holds, as flags: a file with both picture and sound is Audio | Video.
    /// </summary>
    [Flags]
    internal enum MediaDBType
    {
        None = 0x00,
        Audio = 0x01,
        Video = 0x02,
        Photo = 0x04,
    }

    /// <summary>
    /// Media kind written for a track on players that keep a media library database; the values
    /// are the database's media kinds.
    /// </summary>
    internal enum NanoMediaType
    {
        Music = 0x01,
        Movie = 0x02,
        AudioPodcast = 0x04,
        VideoPodcast = 0x06,
        Audiobook = 0x08,
        MusicVideo = 0x20,
        TVShow = 0x40,
        AudioiTunesU = 0x200000,
        VideoiTunesU = 0x200002,
    }

    /// <summary>
    /// Keys of the text properties a Media keeps besides its typed fields.
    /// </summary>
    internal enum MediaPropertyKind
    {
        SortName,
        SortArtist,
        SortAlbum,
        SortAlbumArtist,
        SortComposer,
        Album,
        Artist,
        Genre,
        Grouping,
        TVShow,
        EpisodeID,
        TYPMediaKindEnumValue,
        iTunesDBCategory,
    }

    /// <summary>
    /// Kind of an entry on the device (DevFileInfo.Type), as part 005 numbers them. Music (1) is
    /// the kind of track database a repair builds, passed as 1 by the callers that write the number
    /// out.
    /// </summary>
    internal enum FileType
    {
        File = 0x1,
        Music = 0x1,
        Folder = 0x2,
        BlockDevice = 0x3,
        CharDevice = 0x4,
        FIFO = 0x5,
        Link = 0x6,
        FileMask = 0x07,
        Socket = 0x8,
        Unknown = 0x9
    }

    /// <summary>
    /// What a base device offers beyond its storage, as flags (part 005's values).
    /// </summary>
    [Flags]
    internal enum Capacitabilities
    {
        SDCard = 0x00000001,
        Memory = 0x00000002,
        Jailbreaked = 0x00000004
    }
}
