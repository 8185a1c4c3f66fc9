using ZALRELIN.Device;

namespace A
{
    public interface OXH
    {
        string SM { get; set; }
        string TM { get; set; }
        string UM { get; set; }
        int WM { get; set; }
    }
}
