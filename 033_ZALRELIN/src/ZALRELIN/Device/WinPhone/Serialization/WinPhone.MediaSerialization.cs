/*
 * Media record hierarchy in which each class adds fields to the one before it. The base holds
 * title, type, size, times and storage, then come file name, extension, path, MIME type and
 * thumbnail bytes, then category, and finally id, duration and artist details for playable media.
 * Attributes is marked XmlIgnore, so XmlSerializer skips it.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone.Serialization {
    #region Base Media Records
    [Obfuscation]
    internal class BaseMediaRecord : DataRecord {
        [XmlIgnore]
        public MediaAttributes Attributes;

        public String Title;
        public MediaType MediaType;
        public long Size;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public StoreMedium StoreMedium;
    }

    [Obfuscation]
    internal class FileMediaRecord : BaseMediaRecord {
        public String FileName;
        public String Extension;
        public String Path;
        public String MimeType;
        public byte[] Thumbnail;
    }

    [Obfuscation]
    internal class MediaRecord : FileMediaRecord {
        public MediaCategoryType Category;
    }

    [Obfuscation]
    internal class PlayableMediaRecord : MediaRecord {
        public long Id;
        public double Duration;
        public String Artist;
        public String Album;
        public String Genre;
        public int Year;
    }
    #endregion
}
