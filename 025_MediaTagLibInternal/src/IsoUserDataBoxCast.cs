/*
 * Casts to IsoUserDataBox with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoUserDataBoxCast
	{
		internal static TagLib.Mpeg4.IsoUserDataBox From(object value)
		{
			return value as TagLib.Mpeg4.IsoUserDataBox;
		}
	}
}
