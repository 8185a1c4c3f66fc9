/*
 * Keeps one static IsoMovieHeaderBox reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoMovieHeaderBoxHolder
	{
		internal static TagLib.Mpeg4.IsoMovieHeaderBox Value;
	}
}
