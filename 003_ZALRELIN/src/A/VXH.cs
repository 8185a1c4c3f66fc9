using ZALRELIN.Device;

namespace A
{
    public interface VXH
    {
        string[] GC { get; }
        WXH IC { get; }
    }
}
