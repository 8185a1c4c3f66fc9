/*
 * Returns how many string key/value pairs an array holds, as a native unsigned integer.
 */
namespace A
{
    internal sealed class KeyValuePairArrayNativeLength
    {
        internal static nuint Of(System.Collections.Generic.KeyValuePair<string, string>[] values)
        {
            return((nuint)values.Length);
        }
    }
}
