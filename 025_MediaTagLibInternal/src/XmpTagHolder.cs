using dn = TagLib.Xmp;

namespace MediaTagLib.Internal
{
	internal sealed class XmpTagHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.XmpTag Value;
	}
}
