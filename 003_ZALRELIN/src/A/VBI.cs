using ZALRELIN.Device;

namespace A
{
    public interface VBI
    {
        object TB { get; }
    }
}
