/*
 * Album row as read from the photo database: integer id, uid, key photo, title, category and
 * whether the album is Real or Virtual; the five-argument constructor leaves keyPhotoId at
 * Guid.Empty.
 */
using System;
using ZALRELIN.Common.Serialization;
using ZALRELIN.Device.iTunesBackup.Photos;

namespace ZALRELIN.Device.iTunesBackup
{
	partial class PhotoFolder
	{
		public class FolderRecord : DataRecord
		{
			public int id;
			public Guid uid;
			public Guid keyPhotoId;
			public string title;
			public MediaFolderCategory category;
			public AlbumType albumType;

			public FolderRecord()
			{
			}

			public FolderRecord(int id, Guid uid, string title,
				MediaFolderCategory category, AlbumType albumType)
			{
				this.id = id;
				this.uid = uid;
				this.title = title;
				this.category = category;
				this.albumType = albumType;
			}
		}
	}
}
