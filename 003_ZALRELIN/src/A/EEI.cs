namespace A
{
	/// <summary>
	/// A message contract that adds an IEI payload.
	/// </summary>
	public interface EEI : DEI, FWH, RBI, GHK
	{
		IEI FBB
		{
			get;
		}
	}
}
