using dn = TagLib.Ogg;

namespace MediaTagLib.Internal
{
	internal sealed class XiphCommentCast
	{
		/// <summary>
		/// Null when the object is not a XiphComment.
		/// </summary>
		internal static dn.XiphComment From(object value)
		{
			return value as dn.XiphComment;
		}
	}
}
