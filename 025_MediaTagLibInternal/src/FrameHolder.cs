/*
 * Keeps one static Id3v2 Frame reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class FrameHolder
	{
		internal static TagLib.Id3v2.Frame Value;
	}
}
