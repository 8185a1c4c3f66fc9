/*
 * Keeps one static string array reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class StringArrayHolder
	{
		internal static string[] Value;
	}
}
