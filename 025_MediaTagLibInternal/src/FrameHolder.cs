using dn = TagLib.Id3v2;

namespace MediaTagLib.Internal
{
	internal sealed class FrameHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.Frame Value;
	}
}
