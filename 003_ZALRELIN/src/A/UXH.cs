using ZALRELIN.Device;

namespace A
{
    public interface UXH
    {
        YXH PK { get; }
    }
}
