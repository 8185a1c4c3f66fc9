/*
 * Keeps one static string reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class StringHolder
	{
		internal static string Value;
	}
}
