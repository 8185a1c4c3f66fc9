using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorComparer
	{
		/// <summary>
		/// Uses the ByteVector ordering operator; with the operator semantics left to ByteVector.
		/// </summary>
		internal static bool IsGreaterOrEqual(dn.ByteVector left, dn.ByteVector right)
		{
			return left >= right;
		}
	}
}
