/*
 * Keeps one static uint array reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class UIntArrayHolder
	{
		internal static uint[] Value;
	}
}
