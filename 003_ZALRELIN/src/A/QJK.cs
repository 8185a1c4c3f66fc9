using ZALRELIN.Device;

namespace A
{
    public interface QJK
    {
        int SyncVersion { get; }
    }
}
