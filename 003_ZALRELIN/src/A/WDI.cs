using ZALRELIN.Device;

namespace A
{
    public interface WDI
    {
        IMessageThreadCollection DBB { get; }
        ZDI EBB { get; }
    }
}
