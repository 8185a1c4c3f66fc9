using dn = TagLib.Ogg;

namespace MediaTagLib.Internal
{
	internal sealed class OggCodecHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.Codec Value;
	}
}
