/*
 * Keeps one static Mpeg4 Box reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class BoxHolder
	{
		internal static TagLib.Mpeg4.Box Value;
	}
}
