using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorArrayFactory
	{
		internal static dn.ByteVector[] Create(int length)
		{
			// Slots start as null.
			return new dn.ByteVector[length];
		}
	}
}
