/*
 * Keeps one static int array reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IntArrayHolder
	{
		internal static int[] Value;
	}
}
