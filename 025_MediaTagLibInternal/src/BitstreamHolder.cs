/*
 * Keeps one static Ogg Bitstream reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class BitstreamHolder
	{
		internal static TagLib.Ogg.Bitstream Value;
	}
}
