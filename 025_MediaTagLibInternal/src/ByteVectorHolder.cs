using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.ByteVector Value;
	}
}
