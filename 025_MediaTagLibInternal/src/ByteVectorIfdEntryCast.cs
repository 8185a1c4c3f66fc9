using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorIfdEntryCast
	{
		/// <summary>
		/// Null when the entry is not a ByteVectorIFDEntry.
		/// </summary>
		internal static dn.IFD.Entries.ByteVectorIFDEntry From(object value)
		{
			return value as dn.IFD.Entries.ByteVectorIFDEntry;
		}
	}
}
