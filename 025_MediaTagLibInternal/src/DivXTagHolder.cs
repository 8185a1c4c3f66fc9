/*
 * Keeps one static DivXTag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class DivXTagHolder
	{
		internal static TagLib.Riff.DivXTag Value;
	}
}
