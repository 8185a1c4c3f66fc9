/*
 * Media device module exposing an HDI collection of IDI items as JN.
 */
namespace A
{
	public interface IMediaModule : IDeviceModule, ILoadable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport, IEditable, ISyncVersioned, ICommittable
	{
		HDI JN
		{
			get;
		}
	}
}
