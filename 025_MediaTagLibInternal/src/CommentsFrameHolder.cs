/*
 * Keeps one static CommentsFrame reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class CommentsFrameHolder
	{
		internal static TagLib.Id3v2.CommentsFrame Value;
	}
}
