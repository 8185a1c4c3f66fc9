/*
 * Keeps one static AppleTag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class AppleTagHolder
	{
		internal static TagLib.Mpeg4.AppleTag Value;
	}
}
