namespace A
{
	/// <summary>
	/// A message contract that adds an IEI payload.
	/// </summary>
	public interface EEI : DEI, IDeviceItem, IIntIdentifiable, GHK
	{
		IEI FBB
		{
			get;
		}
	}
}
