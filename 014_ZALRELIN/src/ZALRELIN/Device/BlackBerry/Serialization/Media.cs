/*
 * Declares serialized media and folder records as an inheritance chain: base media fields, then
 * file fields, then a category, then playback fields with an id. Folder records split the same
 * way, with the id and path only in MediaFolderRecord. Attributes on both bases is marked
 * XmlIgnore, so XML serialization neither writes nor reads it, and it keeps its default after
 * loading.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry.Serialization
{
    [Obfuscation]
    internal class BaseMediaRecord : DataRecord
    {
        public string Title;
        public MediaType MediaType;
        public long Size;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public StoreMedium StoreMedium;
        [XmlIgnore]
        public MediaAttributes Attributes;
    }

    [Obfuscation]
    internal class FileMediaRecord : BaseMediaRecord
    {
        public string FileName;
        public string Extension;
        public string Path;
        public string MimeType;
        /// <summary>
        /// XmlSerializer writes byte arrays as base64 text.
        /// </summary>
        public byte[] Thumbnail;
    }

    [Obfuscation]
    internal class MediaRecord : FileMediaRecord
    {
        public MediaCategoryType Category;
    }

    [Obfuscation]
    internal class PlayableMediaRecord : MediaRecord
    {
        public long Id;
        public double Duration;
        public string Artist;
        public string Album;
        public string Genre;
        public int Year;
    }

    [Obfuscation]
    internal class BaseFolderRecord : DataRecord
    {
        public string Title;
        public MediaFolderCategory Category;
        [XmlIgnore]
        public MediaAttributes Attributes;
    }

    [Obfuscation]
    internal class MediaFolderRecord : BaseFolderRecord
    {
        public long Id;
        public string Path;
    }
}
