using ZALRELIN.Device;

namespace A
{
    public interface IPlayableMediaInfo
    {
        double PM { get; }
        string SM { get; }
        string TM { get; }
        string UM { get; }
        int WM { get; }
    }
}
