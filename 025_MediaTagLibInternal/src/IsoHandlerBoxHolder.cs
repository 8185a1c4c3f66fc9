/*
 * Keeps one static IsoHandlerBox reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoHandlerBoxHolder
	{
		internal static TagLib.Mpeg4.IsoHandlerBox Value;
	}
}
