using ZALRELIN.Device;

namespace A
{
    public interface WDI
    {
        IMessageThreadCollection DBB { get; }
        IThreadMessageCollection EBB { get; }
    }
}
