namespace Syromex.iTunes
{
	/// <summary>
	/// The kind stored at the start of a "hohm" property header.
	/// </summary>
	public enum HohmKind
	{
		MediaTitle = 0x02,
		Album = 0x03,
		Artist = 0x04,
		Genre = 0x05,
		Kind = 0x06,
		Comments = 0x08,
		Category = 0x09,
		Path = 0x0B,
		Composer = 0x0C,
		Location = 0x0D,
		Grouping = 0x0E,
		Description = 0x12,
		FeedURL = 0x13,
		DownloadURL = 0x14,
		Series = 0x18,
		Episode = 0x19,
		AlbumArtist = 0x1B,
		SortName = 0x1E,
		SortAlbum = 0x1F,
		SortArtist = 0x20,
		SortAlbumArtist = 0x21,
		SortComposer = 0x22,
		SortSeries = 0x23,
		PlaylistTitle = 0x64,
		SmartCriteria = 0x65,
		AlbumName = 0x12C,
		AlbumNodeArtist = 0x12D,
		AlbumNodeArtist2 = 0x12E,
		AlbumFeedURL = 0x12F,
		ArtisName = 0x190
	}

	/// <summary>
	/// The encoding id stored at the start of a property's string content.
	/// </summary>
	public enum PropertyEncoding
	{
		ASCII = 0,
		Unicode = 1,
		UTF8 = 2,
		Windows1252 = 3
	}

	/// <summary>
	/// The album kind byte at offset 16 of an album header.
	/// </summary>
	public enum AlbumKind
	{
		Normal = 2
	}

	/// <summary>
	/// What a playlist is: the master library list, a built-in list of one distinguished kind
	/// (music, movies, podcasts...), a smart list, or a list of the user's own.
	/// </summary>
	public enum PlaylistKind
	{
		None,
		Library,
		BasicPlaylist,
		SmartPlaylist,
		Common
	}

	/// <summary>
	/// Values of a track's media kind.
	/// </summary>
	public static class MediaKind
	{
		public const int Music = 1;
	}
}
