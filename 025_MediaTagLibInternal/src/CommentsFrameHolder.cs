using dn = TagLib.Id3v2;

namespace MediaTagLib.Internal
{
	internal sealed class CommentsFrameHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.CommentsFrame Value;
	}
}
