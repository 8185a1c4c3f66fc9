/*
 * Allocates a new zero-filled byte array of the requested length.
 */
namespace A
{
	internal sealed class EQC
	{
		internal static byte[] I(int length)
		{
			return new byte[length];
		}
	}
}
