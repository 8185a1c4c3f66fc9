/*
 * Casts to JpegCommentTag with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class JpegCommentTagCast
	{
		internal static TagLib.Jpeg.JpegCommentTag From(object value)
		{
			return value as TagLib.Jpeg.JpegCommentTag;
		}
	}
}
