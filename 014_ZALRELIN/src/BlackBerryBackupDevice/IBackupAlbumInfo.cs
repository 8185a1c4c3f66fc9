namespace BlackBerryBackupDevice
{
	public interface QKC
	{
		int I { get; }

		string Z { get; set; }

		int AB { get; }

		/// <summary>
		/// Read-only album kind; only the Z member can be set.
		/// </summary>
		ZALRELIN.Device.BlackBerry.AlbumKind BB { get; }
	}
}
