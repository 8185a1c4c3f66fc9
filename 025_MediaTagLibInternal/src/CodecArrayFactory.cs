/*
 * Allocates an ICodec array of the given length, with every element null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class CodecArrayFactory
	{
		internal static TagLib.ICodec[] Create(int length)
		{
			return new TagLib.ICodec[length];
		}
	}
}
