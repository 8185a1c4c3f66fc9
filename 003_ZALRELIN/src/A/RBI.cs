using ZALRELIN.Device;

namespace A
{
    public interface RBI
    {
        int TB { get; }
    }
}
