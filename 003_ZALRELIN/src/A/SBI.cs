using ZALRELIN.Device;

namespace A
{
    public interface SBI
    {
        int TB { get; set; }
    }
}
