namespace BlackBerryBackupDevice
{
	public enum UJC
	{
		/// <summary>
		/// Values are not consecutive, so code must cast by value and not by position.
		/// </summary>
		I = -1,
		Z = 333,
		AB = 3,
		BB = 1,
		CB = 35
	}
}
