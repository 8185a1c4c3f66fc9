/*
 * Keeps one static IFDTag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IfdTagHolder
	{
		internal static TagLib.IFD.IFDTag Value;
	}
}
