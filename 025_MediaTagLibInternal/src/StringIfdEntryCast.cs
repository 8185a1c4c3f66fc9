using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class StringIfdEntryCast
	{
		/// <summary>
		/// Null when the entry is not a StringIFDEntry.
		/// </summary>
		internal static dn.IFD.Entries.StringIFDEntry From(object value)
		{
			return value as dn.IFD.Entries.StringIFDEntry;
		}
	}
}
