namespace A
{
    internal sealed class QRB
    {
        internal static nuint I(byte[] values)
        {
            // Throws on a null array. The length is never negative, so the cast never wraps.
            return ((nuint)values.Length);
        }
    }
}
