using ZALRELIN.Device;

namespace A
{
    public interface WDI
    {
        AEI DBB { get; }
        ZDI EBB { get; }
    }
}
