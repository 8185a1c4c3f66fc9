/*
 * Casts to ShortIFDEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ShortIfdEntryCast
	{
		internal static TagLib.IFD.Entries.ShortIFDEntry From(object value)
		{
			return value as TagLib.IFD.Entries.ShortIFDEntry;
		}
	}
}
