using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class RationalArrayIfdEntryCast
	{
		internal static dn.IFD.Entries.RationalArrayIFDEntry From(object value)
		{
			// Null when the entry is not a RationalArrayIFDEntry.
			return value as dn.IFD.Entries.RationalArrayIFDEntry;
		}
	}
}
