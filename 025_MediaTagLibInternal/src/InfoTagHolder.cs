/*
 * Keeps one static Riff InfoTag reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class InfoTagHolder
	{
		internal static TagLib.Riff.InfoTag Value;
	}
}
