/*
 * Keeps one static IFDEntry reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IfdEntryHolder
	{
		internal static TagLib.IFD.IFDEntry Value;
	}
}
