/*
 * Allocates a TagLib Picture array of the given length, with every element null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class PictureArrayFactory
	{
		internal static TagLib.Picture[] Create(int length)
		{
			return new TagLib.Picture[length];
		}
	}
}
