namespace ZALRELIN.Device
{
	/// <summary>
	/// The voicemails of a device.
	/// </summary>
	public interface IVoicemailList
	{
		IVoicemail this[int index] { get; }

		void RemoveAt(int index);
	}
}
