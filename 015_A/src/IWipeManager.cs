using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Wipes the device by level and category, reporting each step through WipeStepChangedEventHandler.
	/// </summary>
	public interface IWipeManager
	{
		IDeviceTask FullWipe(WipeLevel wipeLevel, WipeCategory wipeCategory, SyncCompletedHandler callback, WipeStepChangedEventHandler handler, object userdata);

		IDeviceTask PartWipe(WipeLevel wipeLevel, WipeSomeCategory wipeCategory, SyncCompletedHandler callback, WipeStepChangedEventHandler handler, object userdata);

		/// <summary>
		/// Removes a backup's encryption, as the readable twin's DeEncryBackup does; true on success.
		/// </summary>
		bool DeEncryBackup(string path);
	}
}
