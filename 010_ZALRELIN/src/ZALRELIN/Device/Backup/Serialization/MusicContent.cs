namespace ZALRELIN.Device.Backup.Serialization
{
	using System.Reflection;
	
	/**
	 * {
	 * 		Musics:
	 * 		[
	 * 			{"Id", "Album", "AlbumArt", "Artist", "Composer", "DataPath", "Duration", "Year", "MimeType", "WholeYearDate", "Title", "Size", "GenreName", "StoreMedium", "AddedTime", "ModifiedTime", "FileName", "Extension", "Path", "Thumbnail"}
	 * 		]
	 * }
	 */
	
	class MusicContent
	{
		[Obfuscation]
		public AudioRecord[] Musics;
	}
	
	/// <summary>
	/// Music tracks add nothing to the playable media layout.
	/// </summary>
	class AudioRecord : PlayableMediaRecord
	{
	}
}
