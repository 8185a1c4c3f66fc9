/*
 * Sets the caller's nullable byte variable to null through its reference.
 */
namespace MediaTagLib.Internal
{
	internal sealed class NullableByteReset
	{
		internal static void Clear(ref byte? value)
		{
			value = default(byte?);
		}
	}
}
