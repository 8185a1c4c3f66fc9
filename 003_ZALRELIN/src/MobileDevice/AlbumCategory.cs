using A;

namespace MobileDevice
{
	/// <summary>
	/// A zero-initialised value means None; values run from 0 to 8.
	/// </summary>
	public enum AlbumCategory
	{
		None = 0,
		Library = 1,
		Camera = 2,
		Download = 3,
		Virtual = 4,
		MyStream = 5,
		SharedStream = 6,
		CloudCamera = 7,
		RecentlyDeleted = 8,
		// Names other versions' files give the members above.
		Stream = MyStream,
		Normal = None,
	}
}
