/*
 * Base types shared by the media records. BaseMediaRecord carries title, type, size, times and
 * store medium. FileMediaRecord adds file identity and thumbnail data. MediaRecord adds a
 * category, and PlayableMediaRecord adds id, duration and tags. A separate chain, BaseFolderRecord
 * to MediaFolderRecord, describes folders.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	using System.Xml.Serialization;

	class BaseMediaRecord : DataRecord
	{
		[Obfuscation]
		public string	Title;
		[Obfuscation]
		public MediaType	MediaType;
		[Obfuscation]
		public long		Size;
		[Obfuscation]
		[DefaultValue(typeof(DateTime), "")]
		public DateTime	AddedTime;
		[Obfuscation]
		[DefaultValue(typeof(DateTime), "")]
		public DateTime	ModifiedTime;
		[Obfuscation]
		public StoreMedium	StoreMedium;
		/// <summary>
		/// Marked XmlIgnore, so XmlSerializer neither writes nor reads Attributes; it exists only
		/// in memory.
		/// </summary>
		[XmlIgnore]
		public MediaAttributes	Attributes;
	}
	
	class FileMediaRecord : BaseMediaRecord
	{
		[Obfuscation]
		public string	FileName;
		[Obfuscation]
		public string	Extension;
		[Obfuscation]
		public string	Path;
		[Obfuscation]
		public string	MimeType;
		[Obfuscation]
		public byte[]	Thumbnail;
		[Obfuscation]
		public string	ThumbnailPath;
	}
	
	/**
	 {
		"Id", "Album", "AlbumArt", "Artist", "Composer", "Path", "Duration", "Year", "MimeType", "WholeYearDate", "Title", "Size", "GenreName", "StoreMedium", "AddedTime", "ModifiedTime", "FileName", "Extension", "Path", "Thumbnail"
	 }
	  */
	class MediaRecord : FileMediaRecord
	{
		[Obfuscation]
		public MediaCategoryType	Category;
	}
	
	class PlayableMediaRecord : MediaRecord
	{
		/// <summary>
		/// A long, unlike the int Id fields of the other record types.
		/// </summary>
		[Obfuscation]
		public long		Id;
		[Obfuscation]
		public double	Duration;
		[Obfuscation]
		public string	Artist;
		[Obfuscation]
		public string	Album;
		[Obfuscation]
		public string	Genre;
		/// <summary>
		/// XmlSerializer omits a member whose value equals its DefaultValue, so a Year of 0 is not
		/// written. On reading, a missing Year keeps the field's initial 0.
		/// </summary>
		[Obfuscation]
		[DefaultValue(0)]
		public int		Year;
	}
	
	class BaseFolderRecord : DataRecord
	{
		[Obfuscation]
		public string	Title;
		[Obfuscation]
		public MediaFolderCategory	Category;
		[XmlIgnore]
		public MediaAttributes	Attributes;
	}
	
	/**
	 * {"Id", "Title", "Path", "Category"}
	 */
	class MediaFolderRecord : BaseFolderRecord
	{
		/// <summary>
		/// A long, matching PlayableMediaRecord.Id.
		/// </summary>
		[Obfuscation]
		public long		Id;
		[Obfuscation]
		public string	Path;
	}
}
