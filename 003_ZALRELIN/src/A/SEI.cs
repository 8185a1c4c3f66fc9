using ZALRELIN.Device;

namespace A
{
    public interface SEI
    {
        int Z { get; }
        long I { get; }
    }
}
