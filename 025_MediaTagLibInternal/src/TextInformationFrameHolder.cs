/*
 * Keeps one static TextInformationFrame reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class TextInformationFrameHolder
	{
		internal static TagLib.Id3v2.TextInformationFrame Value;
	}
}
