using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class ByteIfdEntryCast
	{
		/// <summary>
		/// Null when the entry is not a ByteIFDEntry.
		/// </summary>
		internal static dn.IFD.Entries.ByteIFDEntry From(object value)
		{
			return value as dn.IFD.Entries.ByteIFDEntry;
		}
	}
}
