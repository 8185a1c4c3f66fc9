namespace BlackBerryBackupDevice
{
	/// <summary>
	/// Represents a BlackBerry device.
	/// </summary>
	public interface IBBBackupFileInfo : XVH, LJL, OJL, JJL, KJL, MJL
	{
		/// <summary>
		/// Device members beyond those of the combined base interfaces.
		/// </summary>
		bool IsBB10Packet { get; }

		string BlackBerryId { get; }
		string DevicePin { get; }
		bool Decompressed { get; }
		long PackageSize { get; }
	}
}
