/*
 * Mirrors media database records for marshaling. It has a playlist structure and a media item
 * structure with sequential layout, plus a class that pairs a media item's numeric fields with its
 * text metadata. Each int-taking constructor ignores its argument and sets every field explicitly.
 * iTunesDB_Track builds its MEIDA part with the default constructor and gives its string fields
 * initial values.
 */
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.BELVORIA.COM
{
    /// <summary>
    /// The two long fields come first, ten ints follow, and the BSTR name is marshaled as a pointer
    /// at the end. The native definition must keep this exact order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEDIA_PLAYLIST
    {
        public long pid;
        public long parent_pid;
        public int isMasterPlaylistflag;
        public int listSortOrder;
        public int podcastFlag;
        public int groupFlag;
        public int timeStamp1;
        public int distinguished;
        public int isUserFlag;
        public int timeStamp2;
        public int itemCount;
        public int issmart;
        [MarshalAs(UnmanagedType.BStr)]
        public string playlistname;

        /// <summary>
        /// The value argument is ignored. Unlike new MEDIA_PLAYLIST(), which leaves playlistname
        /// null, this constructor sets it to an empty string, so callers can use the name without a
        /// null check.
        /// </summary>
        public MEDIA_PLAYLIST(int value)
        {
            pid = 0;
            parent_pid = 0;
            isMasterPlaylistflag = 0;
            listSortOrder = 0;
            podcastFlag = 0;
            groupFlag = 0;
            timeStamp1 = 0;
            distinguished = 0;
            isUserFlag = 0;
            timeStamp2 = 0;
            itemCount = 0;
            issmart = 0;
            playlistname = string.Empty;
        }
    }

    /// <summary>
    /// The declared members total 184 bytes with no padding. Fourteen 8-byte fields take 112 bytes
    /// and sixteen 4-byte fields take 64, so the short and two bytes start at 176 and Volume begins
    /// at offset 180. Reordering or resizing any field shifts the offsets native code expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEIDA
    {
        public long pid;
        public ulong Nodesize;
        public ulong TotalSize;
        public long id;
        public ulong Filetype;
        public ulong addtime;
        public ulong modifytime;
        public ulong filesize;
        public ulong length;
        public ulong codingtype;
        public ulong MeidaType;
        public ulong TrackNumber;
        public ulong TotalTracks;
        public ulong ReleaseData;
        public uint SeasonNumber;
        public uint playCount;
        public uint sampleRate;
        public uint bitrate;
        public uint ArtworkCount;
        public int MovieFileFlag;
        public uint year;
        public uint Purchased;
        public uint StartRating;
        public uint Skipcount;
        public uint DiscNumber;
        public uint TotalDisc;
        public uint EpisodeNumber;
        public uint AlbumStars;
        public uint LastPlayedTime;
        public uint LastSkipped;
        public short BPM;
        public byte Skip_when_shuffling;
        public byte Remember_playback_position;
        public int Volume;

        /// <summary>
        /// The argument is ignored; every field ends up zero, which gives the same value as new
        /// MEIDA().
        /// </summary>
        public MEIDA(int value)
        {
            pid = 0;
            Nodesize = 0;
            TotalSize = 0;
            id = 0;
            Filetype = 0;
            addtime = 0;
            modifytime = 0;
            filesize = 0;
            length = 0;
            codingtype = 0;
            MeidaType = 0;
            TrackNumber = 0;
            TotalTracks = 0;
            ReleaseData = 0;
            SeasonNumber = 0;
            playCount = 0;
            sampleRate = 0;
            bitrate = 0;
            ArtworkCount = 0;
            MovieFileFlag = 0;
            year = 0;
            Purchased = 0;
            StartRating = 0;
            Skipcount = 0;
            DiscNumber = 0;
            TotalDisc = 0;
            EpisodeNumber = 0;
            AlbumStars = 0;
            LastPlayedTime = 0;
            LastSkipped = 0;
            BPM = 0;
            Skip_when_shuffling = 0;
            Remember_playback_position = 0;
            Volume = 0;
        }
    }

    /// <summary>
    /// Numeric data sits in the embedded MEIDA value and text sits in separate string fields.
    /// Because MEIDA is a struct, update its members through the field itself
    /// (track.ituensdb_track.playCount = n); changing a local copy does not change the track.
    /// </summary>
    public class iTunesDB_Track
    {
        public MEIDA ituensdb_track;
        [MarshalAs(UnmanagedType.BStr)]
        public string title;
        [MarshalAs(UnmanagedType.BStr)]
        public string path;
        [MarshalAs(UnmanagedType.BStr)]
        public string album;
        [MarshalAs(UnmanagedType.BStr)]
        public string artist;
        [MarshalAs(UnmanagedType.BStr)]
        public string genre;
        [MarshalAs(UnmanagedType.BStr)]
        public string kind;
        [MarshalAs(UnmanagedType.BStr)]
        public string description;
        [MarshalAs(UnmanagedType.BStr)]
        public string composer;
        [MarshalAs(UnmanagedType.BStr)]
        public string EpisodeID;
        [MarshalAs(UnmanagedType.BStr)]
        public string EpisodeShow;
        [MarshalAs(UnmanagedType.BStr)]
        public string albumartist;
        [MarshalAs(UnmanagedType.BStr)]
        public string comments;
        [MarshalAs(UnmanagedType.BStr)]
        public string category;
        [MarshalAs(UnmanagedType.BStr)]
        public string grouping;

        /// <summary>
        /// description is not assigned here, so it stays null on a new track while the other
        /// strings start empty. Code that reads description should allow for null.
        /// </summary>
        public iTunesDB_Track()
        {
            ituensdb_track = new MEIDA();
            title = path = album = artist = genre = kind = string.Empty;
            composer = EpisodeID = EpisodeShow = albumartist = string.Empty;
            comments = category = grouping = string.Empty;
        }
    }
}
