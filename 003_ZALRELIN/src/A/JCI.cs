using ZALRELIN.Device;

namespace A
{
    public interface JCI
    {
        object HV { get; }
        object KL { get; }
    }
}
