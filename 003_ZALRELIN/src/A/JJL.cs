using ZALRELIN.Device;

namespace A
{
    public interface JJL
    {
        bool FJ { get; }
    }
}
