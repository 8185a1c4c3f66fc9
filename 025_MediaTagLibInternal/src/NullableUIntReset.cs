/*
 * Sets the caller's nullable uint variable to null through its reference.
 */
namespace MediaTagLib.Internal
{
	internal sealed class NullableUIntReset
	{
		internal static void Clear(ref uint? value)
		{
			value = default(uint?);
		}
	}
}
