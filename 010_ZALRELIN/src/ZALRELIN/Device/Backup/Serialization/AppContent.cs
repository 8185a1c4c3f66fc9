namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	
	/**
	 * {
	 * 		Applications:
	 * 		[
	 * 			{
	 * 				"Id", "PackageName", "DisplayName", "Icon", "Version", "VersionCode",
	 * 				"CacheSize", "DataSize", "Memory", "IsSystem", "FilePath", "IconPath",
	 * 				"Permissions":"{Key, Value}"
	 * 				
	 * 				"Appdatas":
	 * 				[
	 * 					{"Directory", "FileName", "Extension", "Path", "Title", "Size", "StoreMedium", "AddedTime", "ModifiedTime", "MimeType", "Thumbnail"}
	 * 				]
	 * 			}
	 * 		]
	 * }
	 */
	
	class AppContent
	{
		[Obfuscation]
		public AppRecord[] Applications;
	}
	
	/// <summary>
	/// App entry stored in the backup; it inherits file and media fields, so an app can carry a
	/// path and thumbnail like any media file.
	/// </summary>
	class AppRecord : MediaRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	PackageName;
		[Obfuscation]
		public string	DisplayName;
		[Obfuscation]
		public byte[]	IconData;
		[Obfuscation]
		public string	Version;
		[Obfuscation]
		public int		VersionCode;
		[Obfuscation]
		public long		CacheSize;
		[Obfuscation]
		public long		DataSize;
		[Obfuscation]
		public long		Memory;
		[Obfuscation]
		public bool		IsSystem;
		/// <summary>
		/// Permissions are stored as key and value pairs, one record per permission.
		/// </summary>
		[Obfuscation]
		public PermissionRecord[] Permissions;
		[Obfuscation]
		public AppDataItemRecord[] Appdatas;
	}
	
	class PermissionRecord
	{
		[Obfuscation]
		public string Key;
		[Obfuscation]
		public string Value;
	}
	
	/// <summary>
	/// A file belonging to an app's data, with the directory it sits in.
	/// </summary>
	class AppDataItemRecord : FileMediaRecord
	{
		[Obfuscation]
		public string Directory;
	}
}
