namespace ZALRELIN.Device
{
	/// <summary>
	/// What a ringtone sounds for; the backup keeps it with each ringtone.
	/// </summary>
	public enum RingtoneType
	{
		None = 0,
	}
}
