/*
 * Casts to FLAC Picture with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class FlacPictureCast
	{
		internal static TagLib.Flac.Picture From(object value)
		{
			return value as TagLib.Flac.Picture;
		}
	}
}
