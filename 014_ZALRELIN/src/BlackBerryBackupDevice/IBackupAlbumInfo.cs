namespace BlackBerryBackupDevice
{
	public interface IBackupAlbumInfo
	{
		int Id { get; }

		string Title { get; set; }

		int PhotoCount { get; }

		/// <summary>
		/// Read-only album kind; only the Title member can be set.
		/// </summary>
		ZALRELIN.Device.BlackBerry.AlbumKind Kind { get; }
	}
}
