using ZALRELIN.Device;

namespace A
{
    public interface IFormatSupport
    {
        string[] GC { get; }
        WXH IC { get; }
    }
}
