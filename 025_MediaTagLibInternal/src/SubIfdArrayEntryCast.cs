using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class SubIfdArrayEntryCast
	{
		/// <summary>
		/// Null when the entry is not a SubIFDArrayEntry.
		/// </summary>
		internal static dn.IFD.Entries.SubIFDArrayEntry From(object value)
		{
			return value as dn.IFD.Entries.SubIFDArrayEntry;
		}
	}
}
