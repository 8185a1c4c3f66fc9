/*
 * Reports left >= right using ByteVector's own overloaded comparison operator.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorComparer
	{
		internal static bool IsGreaterOrEqual(TagLib.ByteVector left, TagLib.ByteVector right)
		{
			return left >= right;
		}
	}
}
