using @as = TagLib.Mpeg4;

namespace MediaTagLib.Internal
{
	internal sealed class AppleDataBoxArrayFactory
	{
		internal static @as.AppleDataBox[] Create(int length)
		{
			// Slots start as null.
			return new @as.AppleDataBox[length];
		}
	}
}
