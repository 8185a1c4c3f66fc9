using ZALRELIN.Device;

namespace A
{
    public interface VGK
    {
        int SyncVersion { get; }
    }
}
