namespace A
{
	/// <summary>
	/// A message contract that adds an IEI payload.
	/// </summary>
	public interface EEI : DEI, FWH, IIntIdentifiable, GHK
	{
		IEI FBB
		{
			get;
		}
	}
}
