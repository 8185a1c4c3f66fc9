using dn = TagLib.Gif;

namespace MediaTagLib.Internal
{
	internal sealed class GifCommentTagCast
	{
		internal static dn.GifCommentTag From(object value)
		{
			// Null when the object is not a GifCommentTag.
			return value as dn.GifCommentTag;
		}
	}
}
