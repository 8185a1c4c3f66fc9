using ZALRELIN.Device;

namespace A
{
    public interface BOH
    {
        bool GZ { get; }
    }
}
