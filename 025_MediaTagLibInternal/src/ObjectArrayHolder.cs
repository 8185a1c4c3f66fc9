/*
 * Keeps one static object array reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ObjectArrayHolder
	{
		internal static object[] Value;
	}
}
