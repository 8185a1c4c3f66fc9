/*
 * Reports the number of VNB file entries in an array as nuint.
 */
namespace A
{
    internal sealed class PQB
    {
        internal static nuint I(VNB[] values)
        {
            return((nuint)values.Length);
        }
    }
}
