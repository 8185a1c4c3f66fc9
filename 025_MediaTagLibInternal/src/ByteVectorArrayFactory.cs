/*
 * Allocates a ByteVector array of the given length, with every element null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorArrayFactory
	{
		internal static TagLib.ByteVector[] Create(int length)
		{
			return new TagLib.ByteVector[length];
		}
	}
}
