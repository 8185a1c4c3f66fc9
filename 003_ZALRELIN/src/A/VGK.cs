using ZALRELIN.Device;

namespace A
{
    public interface VGK
    {
        SEI NHB { get; }
        int SyncVersion { get; }
    }
}
