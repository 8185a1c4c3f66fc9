namespace ZALRELIN.Device
{
	/// <summary>
	/// Traits of an installed app.
	/// </summary>
	[System.Flags]
	public enum AppAttributes
	{
		None = 0,
		System = 1,
		Daemon = 2,
		Running = 4,
		CanntMove = 8,
		Boot = 16,
	}
}
