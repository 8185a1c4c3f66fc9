/*
 * Device module exposing an EDI collection of CDI entries and an int NM.
 */
namespace A
{
	public interface ADI : IDeviceModule, ILoadable, IFormatSupport, IEditable, ISyncVersioned, ICommittable
	{
		EDI MW
		{
			get;
		}

		int NM
		{
			get;
		}
	}
}
