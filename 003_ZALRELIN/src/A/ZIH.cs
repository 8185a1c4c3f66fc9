using ZALRELIN.Device;

namespace A
{
    public interface ZIH
    {
        string NC { get; }
        int WC { get; }
    }
}
