namespace ZALRELIN.Device
{
	/// <summary>
	/// The reminders of a device.
	/// </summary>
	public interface IReminderList
	{
		IReminder this[int index] { get; }

		void RemoveAt(int index);

		void Clear();
	}
}
