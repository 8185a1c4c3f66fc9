namespace ZALRELIN.Device
{
	/// <summary>
	/// The base information of a device read from a backup file rather than a phone.
	/// </summary>
	public interface IBackupDeviceBaseInfo
	{
	}
}
