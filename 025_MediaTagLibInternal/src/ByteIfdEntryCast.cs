/*
 * Casts to ByteIFDEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ByteIfdEntryCast
	{
		internal static TagLib.IFD.Entries.ByteIFDEntry From(object value)
		{
			return value as TagLib.IFD.Entries.ByteIFDEntry;
		}
	}
}
