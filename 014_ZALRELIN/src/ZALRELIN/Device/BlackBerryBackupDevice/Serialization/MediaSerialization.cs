/*
 * Declares the stored shapes for media files and folders as a chain of record types, each adding
 * fields to the one it extends. The chain runs from base media to file media, then categorized
 * media, then playable media with a duration and tags. Folders have their own short chain.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice.Serialization
{
	#region Base Media

	internal class BaseMediaRecord: DataRecord {
        
        public string Title;
		
        public MediaType MediaType;

        public long Size;

		public DateTime AddedTime;


		public DateTime ModifiedTime;
        
        public StoreMedium StoreMedium;
        
        /// <summary>
        /// Excluded from XML serialization, so attributes exist only in memory and are not restored
        /// when records are read back.
        /// </summary>
        [XmlIgnore]
        public MediaAttributes Attributes;
    }
	#endregion
	
	#region File Media
	internal class FileMediaRecord: BaseMediaRecord {
        
        public string FileName;

		public string Extension;
        
        public string Path;

        public string MimeType;

        public byte[] Thumbnail;
	}
	#endregion

	#region Media
	internal class MediaRecord: FileMediaRecord {
        public MediaCategoryType Category;

	}
	#endregion

	#region Playable Media
	internal class PlayableMediaRecord: MediaRecord {
        /// <summary>
        /// Ids appear only at the playable and folder levels and are long, unlike the int ids of
        /// the contact and message records.
        /// </summary>
        public long Id;
        
        public double Duration;

        public string Artist;
        
        public string Album;

        public string Genre;

        public int Year;
	}
	#endregion

	#region Folder

	internal class BaseFolderRecord: DataRecord {
		public string Title;

		public MediaFolderCategory Category;
        
        /// <summary>
        /// Excluded from XML serialization for the same reason as on media records.
        /// </summary>
        [XmlIgnore]
        public MediaAttributes Attributes;
	}
	
	internal class MediaFolderRecord: BaseFolderRecord {
        public long Id;

		public string Path;
	}
	

	#endregion
}
