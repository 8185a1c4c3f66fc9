/*
 * Casts to RationalArrayIFDEntry with as, returning null for other types or for null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class RationalArrayIfdEntryCast
	{
		internal static TagLib.IFD.Entries.RationalArrayIFDEntry From(object value)
		{
			return value as TagLib.IFD.Entries.RationalArrayIFDEntry;
		}
	}
}
