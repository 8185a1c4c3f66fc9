/*
 * Keeps one static byte array reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ByteArrayHolder
	{
		internal static byte[] Value;
	}
}
