/*
 * Sets the caller's nullable double variable to null through its reference.
 */
namespace MediaTagLib.Internal
{
	internal sealed class NullableDoubleReset
	{
		internal static void Clear(ref double? value)
		{
			value = default(double?);
		}
	}
}
