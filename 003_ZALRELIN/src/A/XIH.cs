using ZALRELIN.Device;

namespace A
{
    public interface XIH
    {
        string NC { get; }
    }
}
