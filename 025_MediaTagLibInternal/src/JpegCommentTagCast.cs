using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class JpegCommentTagCast
	{
		/// <summary>
		/// Null when the object is not a JpegCommentTag.
		/// </summary>
		internal static dn.Jpeg.JpegCommentTag From(object value)
		{
			return value as dn.Jpeg.JpegCommentTag;
		}
	}
}
