using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IfdTagHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.IFD.IFDTag Value;
	}
}
