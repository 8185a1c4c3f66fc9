/*
 * Casts to SubIFDArrayEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class SubIfdArrayEntryCast
	{
		internal static TagLib.IFD.Entries.SubIFDArrayEntry From(object value)
		{
			return value as TagLib.IFD.Entries.SubIFDArrayEntry;
		}
	}
}
