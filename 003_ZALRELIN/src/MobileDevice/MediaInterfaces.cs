/*
 * Builds the media model. Libraries for general media, videos and photos share IMediaCapability,
 * which lists supported extensions, conversion settings and allowed operations. Playlists, photo
 * folders and photo albums share IMediaContainer for title, AlbumCategory and thumbnail export,
 * and each owns an item collection with add, remove and positional access. Playlist items and
 * album items refer to media through object keys as well as by position.
 */
using A;
using System;
using System.Collections;
using System.Drawing;
using ZALRELIN.Device;

namespace MobileDevice
{
	public interface IMediaLibrary : WJK, FJH, EJH, IMediaCapability, UJK, QJK, TJK
	{
		IMediaItemCollection Items { get; }

		IMediaCategoryCollection Categories { get; }

		/// <summary>
		/// Lets a library answer per category, whereas IMediaCapability.SupportedExtensions gives
		/// one list for the whole library.
		/// </summary>
		string[] GetSupportedExtensions(MediaCategoryType category);

		IVideoConversionSettings GetConversionSettings(MediaType mediaType, MediaCategoryType category);
	}

	public interface IMediaCapability
	{
		string[] SupportedExtensions { get; }

		IVideoConversionSettings ConversionSettings { get; }

		MediaOperations SupportedOperations { get; }
	}

	/// <summary>
	/// Flags start at 1 and there is no None member, so a zero value has no name; Import | Export
	/// is 3.
	/// </summary>
	[Flags]
	public enum MediaOperations
	{
		Import = 1,
		Export = 2,
		Delete = 4,
		Rename = 8,
		Convert = 16,
		Play = 32
	}

	public interface IMediaContainer
	{
		string Title { get; set; }

		AlbumCategory Category { get; }

		DJH Thumbnail { get; }

		MMK ExportThumbnail(VYJ target, Size size, BKK callback, object state);
	}

	public interface IPlaylist : IMediaContainer, DNH, XVD, YJK
	{
		PlaylistType Type { get; }

		bool IsMaster { get; }

		bool IsPodcast { get; }

		bool IsReadOnly { get; }

		bool IsShuffle { get; }

		object Rules { get; }

		int ItemCount { get; }

		DateTime CreationTime { get; }

		DateTime ModificationTime { get; }

		byte[] SmartInfo { get; }

		byte[] SmartRules { get; }

		IPlaylistItemCollection Items { get; }

		bool IsHidden { get; }
	}

	public interface IPlaylistCollection : ICollection, WJK, IEnumerable, UJK, QJK, TJK
	{
		IPlaylist Add(string name);

		IPlaylist Find(object key);

		bool Contains(IPlaylist playlist);

		void Clear();

		bool Remove(IPlaylist playlist);

		void RemoveAt(int index);

		IPlaylist this[int index] { get; }
	}

	public interface IPlaylistItem : DNH, XVD, YJK
	{
		object Key { get; }

		int Order { get; set; }

		bool Checked { get; set; }

		ZIH Media { get; set; }
	}

	/// <summary>
	/// Normal and Customer are both 0 and PT_Normal aliases Normal, so all three compare equal and
	/// a 0 value may print as any of them; only Smart (1) differs.
	/// </summary>
	public enum PlaylistType
	{
		Normal = 0,
		Customer = 0,
		Smart = 1,
		// Names other versions' files give the members above.
		PT_Normal = Normal,
	}

	public interface IRecordCollection : ICollection, IEnumerable
	{
		BOH Add(string name);

		/// <summary>
		/// This overload supplies the media type and both timestamps at creation, while the other
		/// takes only a name.
		/// </summary>
		BOH Add(string name, MediaType mediaType, DateTime creationTime, DateTime modificationTime);

		BOH Find(object key);

		void Clear();

		bool Remove(BOH record);

		void RemoveAt(int index);

		BOH this[int index] { get; }
	}

	public interface IVideoLibrary : WJK, FJH, EJH, IMediaCapability, UJK, QJK, TJK
	{
		IVideoCollection Videos { get; }
	}

	public interface IVideoCollection : ICollection, IEnumerable
	{
		IVideoItem Add(string path);

		IVideoItem Add(string path, MediaCategoryType category);

		IVideoItem Find(string path);

		IVideoItem Find(object key);

		bool Contains(IVideoItem video);

		void Clear();

		bool Remove(IVideoItem video);

		void RemoveAt(int index);

		IVideoItem this[int index] { get; }
	}

	public interface IPhotoLibrary : WJK, IMediaCapability, UJK, QJK, TJK
	{
		IPhotoFolderCollection Folders { get; }

		int PhotoCount { get; }
	}

	public interface IPhotoFolder : IMediaFolder, IMediaContainer, DNH, XVD, YJK
	{
		IPhotoCollection Photos { get; }
	}

	public interface IPhotoCollection : ICollection, IEnumerable
	{
		RNH Add(string path);

		RNH Add(string path, MediaCategoryType category);

		void Clear();

		bool Remove(RNH photo);

		void RemoveAt(int index);

		RNH this[int index] { get; }
	}

	public interface IPhotoAlbum : IMediaContainer, FNH, DNH, XVD, YJK
	{
		object Id { get; }

		PhotoAlbumType AlbumType { get; }

		object Tag { get; set; }

		IPhotoAlbumItemCollection Items { get; }
	}

	public interface IPhotoAlbumCollection : ICollection, WJK, IEnumerable, UJK, QJK, TJK
	{
		IPhotoAlbum Add(object id, string title);

		IPhotoAlbum Add(object id, PhotoAlbumType albumType, string title);

		IPhotoAlbum Find(object id);

		bool Contains(IPhotoAlbum album);

		void Clear();

		bool Remove(IPhotoAlbum album);

		void RemoveAt(int index);

		IPhotoAlbum this[int index] { get; }
	}

	public interface IPhotoAlbumSource
	{
		IPhotoAlbumCollection Albums { get; }
	}

	/// <summary>
	/// None and User share 0. The negative values -1 to -11 each name a specific kind, such as
	/// Selfies or Favorites, and no member has the value 2.
	/// </summary>
	public enum PhotoAlbumType
	{
		None = 0,
		User = 0,
		Default = 1,
		Face = 3,
		Event = 4,
		Library = 5,
		Selfies = -1,
		Panoramas = -2,
		Videos = -3,
		SloMo = -4,
		TimeLapse = -5,
		Bursts = -6,
		Screenshots = -7,
		AllImport = -8,
		LastImport = -9,
		LivePhotos = -10,
		Favorites = -11
	}

	public interface IPhotoAlbumItem : DNH, XVD, YJK
	{
		object Id { get; }

		object Key { get; }

		int Order { get; set; }

		IMediaFile Media { get; set; }

		IMediaFolder Folder { get; set; }
	}

	/// <summary>
	/// FindByKey and ContainsKey match the key given to Add, while Contains matches the item object
	/// itself.
	/// </summary>
	public interface IPhotoAlbumItemCollection : ICollection, IEnumerable
	{
		IPhotoAlbumItem Add(object id, object key);

		IPhotoAlbumItem FindByKey(object key);

		bool Contains(IPhotoAlbumItem item);

		void Clear();

		bool Remove(IPhotoAlbumItem item);

		void RemoveAt(int index);

		bool ContainsKey(object key);

		IPhotoAlbumItem this[int index] { get; }
	}
}
