/*
 * Casts to StringIFDEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class StringIfdEntryCast
	{
		internal static TagLib.IFD.Entries.StringIFDEntry From(object value)
		{
			return value as TagLib.IFD.Entries.StringIFDEntry;
		}
	}
}
