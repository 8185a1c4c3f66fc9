namespace A
{
	/// <summary>
	/// A container exposing a DFI item collection.
	/// </summary>
	public interface CFI : DBI, VXH
	{
		DFI RX
		{
			get;
		}
	}
}
