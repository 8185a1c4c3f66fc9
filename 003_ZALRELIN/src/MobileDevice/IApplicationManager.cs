/*
 * Pairs the application collection with an availability flag and the media capability members.
 */
using A;

namespace MobileDevice
{
	public interface IApplicationManager : IMediaCapability
	{
		IApplicationCollection Applications { get; }

		bool IsAvailable { get; }
	}
}
