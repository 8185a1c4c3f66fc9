/*
 * Holds the fields of one track for the iPod database, built on the shared Media type. Sort
 * strings live in the inherited Properties map under MediaPropertyKind keys. Ids, orders, virtual
 * artist names and location fields are plain settable members, and iPodMediaDataManger fills the
 * virtual names and the location. Several values are worked out on each read instead of stored:
 * the bookmark and shuffle flags from NanoType, the artwork status from ArtworkCacheId, the format
 * code and numeric extension from Path, and the sample count from Duration and SampleRate.
 * MediaFile lets TagLib read tags from a stream that is already open.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.IOS.iPod;
using System.IO;
using AbstractMetaFile = TagLib.File;
using Syromex.Multimedia;
using ZALRELIN.Device.IOS.COM;

namespace ZALRELIN.Device.IOS.COM
{
    internal class iPodMedia : Media, IComparetor
    {
        /// <summary>
        /// These extension lists back AudioFormat. Entries are upper-case with a dot, matching how
        /// AudioFormat normalises the path's extension.
        /// </summary>
        List<string> group701 = new List<string>()
        {
            ".AIF",
            ".WAV",
        };
        List<string> group301 = new List<string>()
        {
            ".MP3"
        };
        List<string> group502 = new List<string>()
        {
            ".M4V",
            ".M4B",
            ".M4A",
            ".MP4"
        };
        public iPodMedia()
        {

        }

        public string SortName
        {
            get
            {
                return GetValue(MediaPropertyKind.SortName);
            }
            set
            {
                this.Properties[MediaPropertyKind.SortName] = value;
            }
        }

        private NanoMediaType nanoMediaType;
        public NanoMediaType NanoType
        {
            get
            {
                return nanoMediaType;
            }
            set
            {
                nanoMediaType = value;
            }
        }

        public int RememberBookmark
        {
            get
            {
                // Music and music videos get 0, and every other NanoType gets 1.
                if (this.NanoType == NanoMediaType.Music || this.NanoType == NanoMediaType.MusicVideo)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        public int ExcludeFromShuffle
        {
            get
            {
                // Follows the same rule as RememberBookmark: 0 for music and music videos, 1
                // otherwise.
                return this.RememberBookmark;
            }
        }

        public int ArtworkStatus
        {
            get
            {
                // An ArtworkCacheId still at its initial 0 gives 2, and any other id gives 1.
                if (ArtworkCacheId == 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        private int artworkid = 0;
        public int ArtworkCacheId
        {
            get
            {
                return this.artworkid;
            }
            set
            {
                artworkid = value;
            }
        }

        public long GeniusId { get; set; }

        public int GenreId { get; set; }

        public long AlbumId { get; set; }

        public int TrackArtistId { get; set; }

        public int ComposerId { get; set; }

        public long TitleOrder { get; set; }

        public int TrackArtistOrder { get; set; }

        public int AlbumOrder { get; set; }

        public int GenreOrder { get; set; }

        public int ComposerOrder { get; set; }

        public int AlbumArtistOrder { get; set; }

        public int SeriesNameOrder { get; set; }

        public int PhysicalOrder { get; set; }

        public long AlbumArtistId { get; set; }

        public long RealAlbumArtistId { get; set; }

        public int addorder = 0;

        public int artworksize = 0;

        public string SortAlbumArist
        {
            get
            {
                return GetValue(MediaPropertyKind.SortAlbumArtist);
            }
            set
            {
                this.Properties[MediaPropertyKind.SortAlbumArtist] = value;
            }
        }

        public string SortArtist
        {
            get
            {
                return GetValue(MediaPropertyKind.SortArtist);
            }
            set
            {
                this.Properties[MediaPropertyKind.SortArtist] = value;
            }
        }

        /// <summary>
        /// FillMediaInfo sets these display fallbacks when the album artist or artist tag is
        /// missing, and keeps them apart from the tagged values.
        /// </summary>
        public string VirtualAlbumArtist { get; set; }

        public string VirtualArtist { get; set; }

        public string VirtualSortAlbumArtist { get; set; }

        public string VirtualSortArtist { get; set; }

        public string SortAlbum
        {
            get
            {
                return GetValue(MediaPropertyKind.SortAlbum);
            }
            set
            {
                this.Properties[MediaPropertyKind.SortAlbum] = value;
            }
        }

        public string SortComposer
        {
            get
            {
                return GetValue(MediaPropertyKind.SortComposer);
            }
            set
            {
                this.Properties[MediaPropertyKind.SortComposer] = value;
            }
        }

        public int AudioFormat
        {
            get
            {
                // Example: "song.m4a" becomes ".M4A", which falls in group502 and gives 502. An
                // extension in no group, such as ".flac", also gets 301.
                string ext = System.IO.Path.GetExtension(Path).ToUpper().Trim();
                if (group301.Contains(ext))
                {
                    return 301;
                }
                else if (group502.Contains(ext))
                {
                    return 502;
                }
                else if (group701.Contains(ext))
                {
                    return 701;
                }
                else
                {
                    return 301;
                }
            }
        }

        public long SampleTimes
        {
            get
            {
                // With Duration in milliseconds, as the tag path sets it, dividing by 1000 gives
                // seconds times samples per second: 180000 ms at 44100 Hz is 7938000.
                return (long)(this.Duration * this.SampleRate / 1000);
            }
        }
        public int VideWidth { get; set; }

        public int VideoHeight { get; set; }

        public long Extension
        {
            get
            {
                // Recomputed from Path on every read, so it throws whenever GetExtensionValue
                // does.
                return NanoCommonMethods.GetExtensionValue(this.Path);
            }
        }

        public int LocationKindId { get; set; }

        public bool IsMovie { get; set; }

        public string Grouping { get; set; }

        public int BaseLocationId
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adapter that gives TagLib a name and one stream that is already open.
    /// </summary>
    class MediaFile : AbstractMetaFile.IFileAbstraction
    {
        string name;
        Stream stream;

        public MediaFile(string name, Stream stream)
        {
            this.name = name;
            this.stream = stream;
        }

        #region IFileAbstraction 成员

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public Stream ReadStream
        {
            get
            {
                return this.stream;
            }
        }

        /// <summary>
        /// Writes go to the same stream that reads come from.
        /// </summary>
        public Stream WriteStream
        {
            get
            {
                return this.stream;
            }
        }

        /// <summary>
        /// Left empty so that TagLib never closes the caller's stream; the caller keeps ownership
        /// and disposes it.
        /// </summary>
        public void CloseStream(Stream stream)
        {

        }

        #endregion
    }
}
