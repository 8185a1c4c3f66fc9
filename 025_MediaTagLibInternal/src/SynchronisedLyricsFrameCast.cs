/*
 * Casts to SynchronisedLyricsFrame with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class SynchronisedLyricsFrameCast
	{
		internal static TagLib.Id3v2.SynchronisedLyricsFrame From(object value)
		{
			return value as TagLib.Id3v2.SynchronisedLyricsFrame;
		}
	}
}
