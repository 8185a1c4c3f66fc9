using ZALRELIN.Device;

namespace A
{
    public interface VAI
    {
        string BE { get; }
    }
}
