using dn = TagLib.Tiff.Rw2;

namespace MediaTagLib.Internal
{
	internal sealed class Rw2FileCast
	{
		internal static dn.File From(object value)
		{
			// Null when the object is not an Rw2 File.
			return value as dn.File;
		}
	}
}
