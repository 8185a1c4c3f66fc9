namespace A
{
    /// <summary>
    /// Shares one IOObjectHandle instance through a static field that starts null.
    /// </summary>
    internal sealed class DefaultIOObjectHandle
    {
        internal static ZALRELIN.Device.Interop.Mac.IOObjectHandle Value;
    }
}
