namespace BlackBerryBackupDevice
{
	/// <summary>
	/// Represents a BlackBerry device.
	/// </summary>
	public interface TJC : XVH, LJL, OJL, JJL, KJL, MJL
	{
		/// <summary>
		/// Device members beyond those of the combined base interfaces.
		/// </summary>
		bool OAB { get; }

		string BlackBerryId { get; }
		string DevicePin { get; }
		bool PAB { get; }
		long QAB { get; }
	}
}
