/*
 * Joins the string forms of two objects into one; null arguments add nothing.
 */
namespace MediaTagLib.Internal
{
	internal sealed class TwoValueConcat
	{
		internal static string Concat(object first, object second)
		{
			return string.Concat(first, second);
		}
	}
}
