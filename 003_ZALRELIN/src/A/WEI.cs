using ZALRELIN.Device;

namespace A
{
    public interface WEI
    {
        long Z { get; }
        string CB { get; }
        PXH BB { get; }
        long I { get; }
    }
}
