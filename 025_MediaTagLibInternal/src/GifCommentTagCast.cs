/*
 * Casts to GifCommentTag with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class GifCommentTagCast
	{
		internal static TagLib.Gif.GifCommentTag From(object value)
		{
			return value as TagLib.Gif.GifCommentTag;
		}
	}
}
