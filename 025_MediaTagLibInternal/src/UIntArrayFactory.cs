/*
 * Allocates a uint array of the given length, with every element zero.
 */
namespace MediaTagLib.Internal
{
	internal sealed class UIntArrayFactory
	{
		internal static uint[] Create(int length)
		{
			return new uint[length];
		}
	}
}
