namespace A
{
	/// <summary>
	/// A container exposing an HDI item collection.
	/// </summary>
	public interface FDI : IDeviceModule, EHK, SXH, RXH, IFormatSupport, IEditable, ISyncVersioned, ICommittable
	{
		HDI JN
		{
			get;
		}
	}
}
