namespace A
{
	/// <summary>
	/// A container exposing an HDI item collection.
	/// </summary>
	public interface FDI : DBI, EHK, SXH, RXH, VXH, CHK, VGK, BHK
	{
		HDI JN
		{
			get;
		}
	}
}
