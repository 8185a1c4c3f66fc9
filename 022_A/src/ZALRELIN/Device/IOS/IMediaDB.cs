using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The player's track and playlist database as the media managers use it. Edits are kept
    /// until the outermost SuspendSync/PerformSync pair closes; ids handed out by BeginAdd* become
    /// final through the matching EndAdd* call.
    /// </summary>
    internal interface IMediaDB : IDisposable
    {
        bool HasOperation { get; }

        MobileSyncSupports SyncSupports { get; }

        bool Refresh(IProgress progress);

        bool Refresh(bool forceRefresh, IProgress progress);

        void EndRead();

        void SuspendSync();

        void PerformSync();

        MediaDBCategoryType GetSupportCategory();

        Media[] GetMedias(MediaDBCategoryType category);

        Media GetMedia(long id);

        bool GetMediaCount(out int count, MediaDBCategoryType category);

        bool GetMediaSize(out long size, MediaDBCategoryType category, IProgress progress);

        bool BeginAddMedia(out long mediaId, MediaDBCategoryType category);

        bool UploadMedia(long mediaId, string name, string fileName, string filepath, IFileProvider source, MediaDBCategoryType category, IProgress progress);

        bool EndAddMedia(long uploadId, MediaDBCategoryType category, out long fixedId);

        bool EditMedia(Media media, IProgress progress);

        bool DeleteMedia(long id, IProgress progress);

        bool Clear(MediaDBCategoryType category, IProgress progress);

        bool ReadArtwork(long id, IFileConsumer storage, int height, int width, IProgress progress);

        IPlayListInfo[] GetPlaylists();

        IPlayListInfo GetPlaylist(long id);

        long[] GetPlaylistMedias(long id, MediaDBCategoryType category);

        bool BeginAddPlaylist(out long id);

        bool AddPlaylist(long id, string title, out IPlayListInfo playlist, IProgress progress);

        bool EndAddPlaylist(long id, out long fixedId);

        bool EditPlaylist(long id, string title, IProgress progress);

        bool DeletePlaylist(long id, IProgress progress);

        bool AddMediaToPlaylist(long id, long mediaId, IProgress progress);

        bool RemoveMediaFromPlaylist(long id, long mediaId, IProgress progress);
    }

    /// <summary>
    /// A playlist as the player's database holds it.
    /// </summary>
    internal interface IPlayListInfo
    {
        long Id { get; }

        string Title { get; }

        bool Hidden { get; }

        bool Smart { get; }

        byte[] SmartCriteria { get; }

        byte[] SmartInfo { get; }

        DateTime CreateTime { get; }

        DateTime ModifiedTime { get; }

        int PlayOrder { get; }

        bool Shuffled { get; }

        bool ShuffleItems { get; }

        long StoreCloudId { get; }
    }

    /// <summary>
    /// An item that the player's database sorts by name.
    /// </summary>
    internal interface IComparetor
    {
    }

    /// <summary>
    /// One track of the player's database: typed fields for what the database stores in numbers
    /// and dates, and a text map (Properties) for the sort names and the other strings.
    /// </summary>
    internal class Media
    {
        private Dictionary<MediaPropertyKind, string> properties = new Dictionary<MediaPropertyKind, string>();

        public long Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public double Duration { get; set; }

        public Size Resolution { get; set; }

        public MediaDBCategoryType Category { get; set; }

        public MediaDBType MediaType { get; set; }

        public int MediaKind { get; set; }

        public string Album { get; set; }

        public string Artist { get; set; }

        public string AlbumArtist { get; set; }

        public string Genre { get; set; }

        public string Composer { get; set; }

        public string Description { get; set; }

        public string Comments { get; set; }

        public string FeedURL { get; set; }

        public int Year { get; set; }

        public int TrackNumber { get; set; }

        public int TrackCount { get; set; }

        public int DiscNumber { get; set; }

        public int DiscCount { get; set; }

        public int Season { get; set; }

        public int EpisodeNumber { get; set; }

        public int Bitrate { get; set; }

        public int SampleRate { get; set; }

        public int BPM { get; set; }

        public int Volume { get; set; }

        public int Rating { get; set; }

        public int AlbumRating { get; set; }

        public int PlayCountUser { get; set; }

        public int SkipCountUser { get; set; }

        public int SkipWhenShuffling { get; set; }

        public int RememberPlaybackPosition { get; set; }

        public DateTime AddedTime { get; set; }

        public DateTime ModifiedTime { get; set; }

        public DateTime ReleasedDate { get; set; }

        public DateTime PurchasedDate { get; set; }

        public DateTime LastPlayDate { get; set; }

        public DateTime LastSkipDate { get; set; }

        public Dictionary<MediaPropertyKind, string> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// The text stored under kind, or an empty string when there is none.
        /// </summary>
        protected string GetValue(MediaPropertyKind kind)
        {
            string value;
            return properties.TryGetValue(kind, out value) && value != null ? value : string.Empty;
        }
    }
}
