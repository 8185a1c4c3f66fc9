namespace A
{
	/// <summary>
	/// A container exposing a DFI item collection.
	/// </summary>
	public interface CFI : DBI, IFormatSupport
	{
		DFI RX
		{
			get;
		}
	}
}
