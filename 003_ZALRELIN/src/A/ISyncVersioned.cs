using ZALRELIN.Device;

namespace A
{
    public interface ISyncVersioned
    {
        int SyncVersion { get; }
    }
}
