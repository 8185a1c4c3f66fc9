/*
 * Returns an array's length as nuint; callers cast it back to int.
 */
namespace A
{
	internal sealed class LFI
	{
		internal static nuint I(byte[] I)
		{
			return (nuint)I.Length;
		}
	}
}
