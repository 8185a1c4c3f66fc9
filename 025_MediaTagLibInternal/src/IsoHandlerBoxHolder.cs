using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IsoHandlerBoxHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.Mpeg4.IsoHandlerBox Value;
	}
}
