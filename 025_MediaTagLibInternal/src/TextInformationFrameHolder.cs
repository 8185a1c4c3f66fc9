using dn = TagLib.Id3v2;

namespace MediaTagLib.Internal
{
	internal sealed class TextInformationFrameHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.TextInformationFrame Value;
	}
}
