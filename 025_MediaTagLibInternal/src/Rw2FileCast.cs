/*
 * Casts to the Rw2 File with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class Rw2FileCast
	{
		internal static TagLib.Tiff.Rw2.File From(object value)
		{
			return value as TagLib.Tiff.Rw2.File;
		}
	}
}
