/*
 * Allocates a zeroed byte array of the given length; a negative length throws OverflowException.
 */
namespace A
{
	internal sealed class KFI
	{
		internal static byte[] I(int I)
		{
			return new byte[I];
		}
	}
}
