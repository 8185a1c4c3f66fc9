using dn = TagLib.Riff;

namespace MediaTagLib.Internal
{
	internal sealed class InfoTagHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.InfoTag Value;
	}
}
