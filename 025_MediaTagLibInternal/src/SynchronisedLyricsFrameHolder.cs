/*
 * Keeps one static SynchronisedLyricsFrame reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class SynchronisedLyricsFrameHolder
	{
		internal static TagLib.Id3v2.SynchronisedLyricsFrame Value;
	}
}
