using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class ShortIfdEntryCast
	{
		/// <summary>
		/// Returns null for any entry that is not a ShortIFDEntry.
		/// </summary>
		internal static dn.IFD.Entries.ShortIFDEntry From(object value)
		{
			return value as dn.IFD.Entries.ShortIFDEntry;
		}
	}
}
