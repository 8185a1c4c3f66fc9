using ZALRELIN.Device;

namespace A
{
    public interface IMusicTags
    {
        string SM { get; set; }
        string TM { get; set; }
        string UM { get; set; }
        int WM { get; set; }
    }
}
