namespace ZALRELIN.Device
{
	/// <summary>
	/// The ringtones of a device.
	/// </summary>
	public interface IRingtoneList
	{
		IRingtone this[int index] { get; }

		IRingtone Find(object id);

		bool Remove(IRingtone value);

		void RemoveAt(int index);

		void Clear();
	}
}
