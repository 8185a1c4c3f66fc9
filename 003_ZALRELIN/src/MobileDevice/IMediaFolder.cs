/*
 * A media container bound to a folder path, which is exposed read-only.
 */
using A;

namespace MobileDevice
{
	public interface IMediaFolder : IMediaContainer, DNH, XVD, YJK
	{
		string Path { get; }
	}
}
