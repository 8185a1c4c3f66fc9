namespace A
{
    /// <summary>
    /// Shares one SXD instance through a static field that starts null.
    /// </summary>
    internal sealed class SHE
    {
        internal static SXD I;
    }
}
