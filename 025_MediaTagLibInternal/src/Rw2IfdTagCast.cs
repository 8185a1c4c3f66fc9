/*
 * Casts to the Rw2 IFDTag with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class Rw2IfdTagCast
	{
		internal static TagLib.Tiff.Rw2.IFDTag From(object value)
		{
			return value as TagLib.Tiff.Rw2.IFDTag;
		}
	}
}
