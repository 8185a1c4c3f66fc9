/*
 * Keeps one static MovieIdTag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class MovieIdTagHolder
	{
		internal static TagLib.Riff.MovieIdTag Value;
	}
}
