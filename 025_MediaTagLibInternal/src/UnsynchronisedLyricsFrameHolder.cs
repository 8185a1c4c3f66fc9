/*
 * Keeps one static UnsynchronisedLyricsFrame reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class UnsynchronisedLyricsFrameHolder
	{
		internal static TagLib.Id3v2.UnsynchronisedLyricsFrame Value;
	}
}
