/*
 * Keeps one static ByteVector reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorHolder
	{
		internal static TagLib.ByteVector Value;
	}
}
