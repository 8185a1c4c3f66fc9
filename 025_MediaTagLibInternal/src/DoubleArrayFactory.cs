/*
 * Allocates a double array of the given length, with every element zero.
 */
namespace MediaTagLib.Internal
{
	internal sealed class DoubleArrayFactory
	{
		internal static double[] Create(int length)
		{
			return new double[length];
		}
	}
}
