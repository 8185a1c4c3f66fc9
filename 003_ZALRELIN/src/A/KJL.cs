using ZALRELIN.Device;

namespace A
{
    public interface KJL
    {
        long GAB { get; }
    }
}
