namespace A
{
	/// <summary>
	/// A container exposing an HDI item collection.
	/// </summary>
	public interface IMediaModule : IDeviceModule, ILoadable, IPlaylistProvider, RXH, IFormatSupport, IEditable, ISyncVersioned, ICommittable
	{
		HDI JN
		{
			get;
		}
	}
}
