/*
 * Keeps one static Id3v2 Tag reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class Id3v2TagHolder
	{
		internal static TagLib.Id3v2.Tag Value;
	}
}
