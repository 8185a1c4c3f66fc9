/*
 * Casts to ByteVectorIFDEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ByteVectorIfdEntryCast
	{
		internal static TagLib.IFD.Entries.ByteVectorIFDEntry From(object value)
		{
			return value as TagLib.IFD.Entries.ByteVectorIFDEntry;
		}
	}
}
