/*
 * Holds one track's device metadata on top of iPodEntry. Sort names live in the inherited Strings
 * table keyed by StringField and are read through GetString; ids, ordering values, Virtual artist
 * names, video size, Location and flags use plain backing fields. AddNewFile.CopyFile and
 * CreateDateBaseData set most of them when a file is added. Several values are computed on every
 * read: the list indexes from FileType and mediaKind, MeidiaKind from the extension of
 * m_szThunmbnail, m_dwLength from duration and sample rate, and m_dwSize from the local file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace iPodDevice
{
    class iPodTrack : iPodEntry , MusicTrack
    {
        private iPodFileType fileType;
        private int trackCount;
        public int ExtraValue1;
        public int ExtraValue2;

        /// <summary>
        /// Lists used by MeidiaKind; because it upper-cases an extension that keeps its leading
        /// dot, only upper-case dotted entries can match.
        /// </summary>
        private List<string> bookExtensions = new List<string>() { StringInfoExtend.BookExtension1, StringInfoExtend.BookExtension2 };
        private List<string> audioExtensions = new List<string>() { StringInfoExtend.AudioExtension };
        private List<string> videoExtensions = new List<string>() { StringInfoExtend.VideoExtension1, StringInfoExtend.VideoExtension2, StringInfoExtend.VideoExtension3, StringInfoExtend.VideoExtension4 };

        public iPodTrack()
        {
        }

        #region  simple protperty
        /// <summary>
        /// Stored in the inherited Strings table, like SortAlbumArtist, SortArtist, SortAlbum and
        /// SortComposer, rather than in a field of this class.
        /// </summary>
        public string SortName
        {
            get
            {
                return GetString(StringField.SortName);
            }
            set
            {
                Strings[StringField.SortName] = value;
            }
        }

        public iPodFileType FileType
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;
            }
        }

        /// <summary>
        /// 0 for MUSIC_AUDIO and MUSIC_VIDEO, 1 for every other file type; IsPreviousListIndex
        /// returns the same value.
        /// </summary>
        public int MusicListIndex
        {
            get
            {
                if (FileType == iPodFileType.MUSIC_AUDIO || FileType == iPodFileType.MUSIC_VIDEO)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        public int IsPreviousListIndex
        {
            get
            {
                return MusicListIndex;
            }
        }
       
        /// <summary>
        /// 2 when mediaKind is 0, otherwise 1.
        /// </summary>
        public int HistoryListIndex
        {
            get
            {
                if (this.mediaKind == 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Kept in the trackCount field; MeidiaKind below is a separate, computed property.
        /// </summary>
        public int mediaKind
        {
            get
            {
                return trackCount;
            }
            set
            {
                trackCount = value;
            }
        }

        private long lHardId;
        public long GeniusId
        {
            get
            {
                return lHardId;
            }
            set
            {
                lHardId = value;
            }
        }

        private int genreId;
        public int GenreId
        {
            get
            {
                return genreId;
            }
            set
            {
                genreId = value;
            }
        }

        private long albumId;
        public long AlbumId
        {
            get
            {
                return albumId;
            }
            set
            {
                albumId = value;
            }
        }

        private int trackArtistId;
        public int TrackArtistId
        {
            get
            {
                return trackArtistId;
            }
            set
            {
                trackArtistId = value;
            }
        }

        private int composerId;
        public int ComposerId
        {
            get
            {
                return composerId;
            }
            set
            {
                composerId = value;
            }
        }

        private long titleOrder;
        public long TitleOrder
        {
            get
            {
                return titleOrder;
            }
            set
            {
                titleOrder = value;
            }
        }
   
        private int trackArtistOrder;

        public int TrackArtistOrder
        {
            get
            {
                return trackArtistOrder;
            }
            set
            {
                trackArtistOrder = value;
            }
        }

        /// <summary>
        /// AlbumOrder's value lives in lHardId2, a field apart from GeniusId's lHardId.
        /// </summary>
        private int lHardId2;
        public int AlbumOrder
        {
            get
            {
                return lHardId2;
            }
            set
            {
                lHardId2 = value;
            }
        }

        private int genreOrder;
        public int GenreOrder
        {
            get
            {
                return genreOrder;
            }
            set
            {
                genreOrder = value;
            }
        }

        private int composerOrder;
        public int ComposerOrder
        {
            get
            {
                return composerOrder;
            }
            set
            {
                composerOrder = value;
            }
        }

        private int albumArtistOrder;
        public int AlbumArtistOrder
        {
            get
            {
                return albumArtistOrder;
            }
            set
            {
                albumArtistOrder = value;
            }
        }

        private int seriesNameOrder;
        public int SeriesNameOrder
        {
            get
            {
                return seriesNameOrder;
            }
            set
            {
                seriesNameOrder = value;
            }
        }

        private int physicalOrder;
        public int PhysicalOrder
        {
            get
            {
                return physicalOrder;
            }
            set
            {
                physicalOrder = value;
            }
        }

        private long albumArtistId;
        public long AlbumArtistId
        {
            get
            {
                return albumArtistId;
            }
            set
            {
                albumArtistId = value;
            }
        }

        private long realAlbumArtistId;
        public long RealAlbumArtistId
        {
            get
            {
                return realAlbumArtistId;
            }
            set
            {
                realAlbumArtistId = value;
            }
        }

        public string SortAlbumArtist
        {
            get
            {
                return GetString(StringField.SortAlbumArtist);
            }
            set
            {
                Strings[StringField.SortAlbumArtist] = value;
            }
        }

        public string SortArtist
        {
            get
            {
                return GetString(StringField.SortArtist);
            }
            set
            {
                Strings[StringField.SortArtist] = value;
            }
        }

        /// <summary>
        /// The four Virtual fields are plain strings outside the Strings table, filled by
        /// CreateDateBaseData from album artist and performer; they can stay null when both are
        /// empty.
        /// </summary>
        private string m_szVirtualAlbumArtist;
        public string VirtualAlbumArtist
        {
            get
            {
                return m_szVirtualAlbumArtist;
            }
            set
            {
                m_szVirtualAlbumArtist = value;
            }
        }

        private string m_szVirtualArtist;
        public string VirtualArtist
        {
            get
            {
                return m_szVirtualArtist;
            }
            set
            {
                m_szVirtualArtist = value;
            }
        }

        private string strVirtualSortAlbumArtist;
        public string VirtualSortAlbumArtist
        {
            get
            {
                return strVirtualSortAlbumArtist;
            }
            set
            {
                strVirtualSortAlbumArtist = value;
            }
        }

        private string strVirtualSortArtist;
        public string VirtualSortArtist
        {
            get
            {
                return strVirtualSortArtist;
            }
            set
            {
                strVirtualSortArtist = value;
            }
        }

        public string SortAlbum
        {
            get
            {
                return GetString(StringField.SortAlbum);
            }
            set
            {
                Strings[StringField.SortAlbum] = value;
            }
        }

        public string SortComposer
        {
            get
            {
                return GetString(StringField.SortComposer);
            }
            set
            {
                Strings[StringField.SortComposer] = value;
            }
        }

        /// <summary>
        /// Returns 301 for an audio extension, 502 for a video one and 701 for a book one, checked
        /// in that order, and 301 when nothing matches. m_szThunmbnail must be set: for a null path
        /// GetExtension returns null and ToUpper throws.
        /// </summary>
        public int MeidiaKind
        {
            get
            {
                string extension = Path.GetExtension(this.m_szThunmbnail).ToUpper().Trim();
                if (audioExtensions.Contains(extension))
                {
                    return 301;
                }

                if (videoExtensions.Contains(extension))
                {
                    return 502;
                }

                if (bookExtensions.Contains(extension))
                {
                    return 701;
                }
                return 301;
            }
        }

        /// <summary>
        /// Sample count from m_dStopTime in milliseconds: 200,000 ms at 44,100 Hz gives 200000 ×
        /// 44100 / 1000 = 8,820,000; the cast drops any fraction.
        /// </summary>
        public long m_dwLength
        {
            get
            {
                return (long) ((this.m_dStopTime * this.m_dwSampleRate) / 1000.0);
            }
        }

        private int videoWidth;
        public int VideWidth
        {
            get
            {
                return videoWidth;
            }
            set
            {
                videoWidth = value;
            }
        }

        /// <summary>
        /// Kept in ntargetHeight; together with VideWidth it is set only when remote info reports a
        /// video stream.
        /// </summary>
        private int ntargetHeight;
        public int VideoHeight
        {
            get
            {
                return ntargetHeight;
            }
            set
            {
                ntargetHeight = value;
            }
        }

        /// <summary>
        /// Asked of MataFileExtend for the local path on every access; nothing is cached.
        /// </summary>
        public long m_dwSize
        {
            get
            {
                return MataFileExtend.GetFileSize(this.m_szThunmbnail);
            }
        }

        /// <summary>
        /// Kept in ntargetWidth1, which has no tie to VideWidth's videoWidth.
        /// </summary>
        private int ntargetWidth1;
        public int LocationKindId
        {
            get
            {
                return ntargetWidth1;
            }
            set
            {
                ntargetWidth1 = value;
            }
        }
        
        /// <summary>
        /// CreateDateBaseData sets this true only for Movie media carrying the Video flag.
        /// </summary>
        private bool MoviePlus;
        public bool IsMovie
        {
            get
            {
                return MoviePlus;
            }
            set
            {
                MoviePlus = value;
            }
        }

        /// <summary>
        /// Filled from the tag's Grouping when a file is added.
        /// </summary>
        private string grouping;
        public string Grouping
        {
            get
            {
                return grouping;
            }
            set
            {
                grouping = value;
            }
        }

        /// <summary>
        /// CopyFile sets this to 1 for newly added files.
        /// </summary>
        private int baseLocationId;
        public int BaseLocationId
        {
            get
            {
                return baseLocationId;
            }
            set
            {
                baseLocationId = value;
            }
        }

        /// <summary>
        /// Device path such as ':07' + StringOFFile + 'ABCD.mp3', produced by GetPodPath; the local
        /// path in m_szThunmbnail is derived from it.
        /// </summary>
        private string location;
        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }
        #endregion
    }
}
