using ZALRELIN.Device;

namespace A
{
    public interface DNH
    {
        object WC { get; }
    }
}
