/*
 * Casts to IsoMovieHeaderBox with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoMovieHeaderBoxCast
	{
		internal static TagLib.Mpeg4.IsoMovieHeaderBox From(object value)
		{
			return value as TagLib.Mpeg4.IsoMovieHeaderBox;
		}
	}
}
