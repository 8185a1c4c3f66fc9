using dn = TagLib.Ogg;

namespace MediaTagLib.Internal
{
	internal sealed class BitstreamHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.Bitstream Value;
	}
}
