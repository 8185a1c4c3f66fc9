/*
 * Casts to XiphComment with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class XiphCommentCast
	{
		internal static TagLib.Ogg.XiphComment From(object value)
		{
			return value as TagLib.Ogg.XiphComment;
		}
	}
}
