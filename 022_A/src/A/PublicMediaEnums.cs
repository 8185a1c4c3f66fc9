/*
 * Public enums, while the enums elsewhere in this namespace are internal. MediaKind reuses
 * MediaType's numbers, and ITunesUAudio 2097153 is ITunesU's 2097152 plus Audio's 1.
 */
namespace A
{
    public enum SyncState
    {
        Idle = 0,
        Running = 1,
        Completed = 2,
        Failed = 3
    }

    /// <summary>
    /// The values skip numbers (there is no 7, and 8 jumps to 12), so they cannot be handled as a
    /// contiguous range.
    /// </summary>
    public enum ModelFamily
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5,
        Sixth = 6,
        Eighth = 8,
        Twelfth = 12,
        Eighteenth = 18,
        TwentySecond = 22
    }

    public enum MediaKind
    {
        Audio = 1,
        Video = 2,
        Podcast = 4,
        VideoPodcast = 6,
        Audiobook = 8,
        ITunesUAudio = 2097153,
        ITunesUVideo = 2097154,
        MusicVideo = 32,
        TvShow = 64,
        Ringtone = 1024
    }
}
