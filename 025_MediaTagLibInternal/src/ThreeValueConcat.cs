/*
 * Joins the string forms of three objects into one; null arguments add nothing.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ThreeValueConcat
	{
		internal static string Concat(object first, object second, object third)
		{
			return string.Concat(first, second, third);
		}
	}
}
