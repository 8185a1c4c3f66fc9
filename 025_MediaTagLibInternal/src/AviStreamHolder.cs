/*
 * Keeps one static AviStream reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class AviStreamHolder
	{
		internal static TagLib.Riff.AviStream Value;
	}
}
