/*
 * Data shape of a stored bookmark list: one BookmarkContent wrapping an array of flat
 * BookmarkRecord entries. The block comment's Index, InViewIdx, InViewTop and Thumbnail have no
 * field in the record.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.Reflection;
	
	/**
	 * {
	 * 		Bookmarks:
	 * 		[
	 * 			{"Id", "ParentId", "Title", "Url", "ChildrenCount", "Type", "Index", "InViewIdx", "InViewTop", "Thumbnail", "SyncId"}
	 * 		]
	 * }
	 */
	
	class BookmarkContent
	{
		[Obfuscation]
		public BookmarkRecord[] Bookmarks;
	}
	
	class BookmarkRecord : DataRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public int		ParentId;
		[Obfuscation]
		public string	Title;
		[Obfuscation]
		public string	Url;
		[Obfuscation]
		public int		ChildrenCount;
		[Obfuscation]
		public BookmarkType	Type;
		[Obfuscation]
		public string	SyncId;
	}
}
