using ZALRELIN.Device;

namespace A
{
    public interface LJL
    {
        string BE { get; }
    }
}
