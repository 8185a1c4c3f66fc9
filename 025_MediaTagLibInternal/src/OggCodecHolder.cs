/*
 * Keeps one static Ogg Codec reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class OggCodecHolder
	{
		internal static TagLib.Ogg.Codec Value;
	}
}
