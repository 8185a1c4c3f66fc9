using ZALRELIN.Device;

namespace A
{
    public interface VYH
    {
        int TB { get; }
        long XD { get; }
    }
}
