/*
 * Allocates an AppleDataBox array of the given length, with every element null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class AppleDataBoxArrayFactory
	{
		internal static TagLib.Mpeg4.AppleDataBox[] Create(int length)
		{
			return new TagLib.Mpeg4.AppleDataBox[length];
		}
	}
}
