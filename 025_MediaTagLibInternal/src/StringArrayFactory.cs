/*
 * Allocates a string array of the given length, with every element null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class StringArrayFactory
	{
		internal static string[] Create(int length)
		{
			return new string[length];
		}
	}
}
