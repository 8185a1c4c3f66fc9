using ZALRELIN.Device;

namespace A
{
    public interface MXH
    {
        double PM { get; }
        string SM { get; }
        string TM { get; }
        string UM { get; }
        int WM { get; }
    }
}
